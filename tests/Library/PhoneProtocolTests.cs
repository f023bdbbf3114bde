/*
 * Exercises the phone library end to end on the loopback address: discovery by app uid, the
 * connection's announcements and state changes, strings in both directions, TCP reassembly, UDP
 * sends and the alive timeout. Most tests run inside a PhoneRig, whose disposal shuts the library
 * down between tests; the two socket tests bind the phone and game ports themselves.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ObtaNo.Devices;
using ObtaNo.IO;
using Phone;
using Xunit;

namespace Tests.Library
{
	public class PhoneProtocolTests
	{
		[Fact]
		public void Discovery_adds_a_phone_pinging_with_the_app_uid_and_ignores_another_uid()
		{
			using (PhoneRig rig = new PhoneRig())
			{
				BlockingCollection<string> added = new BlockingCollection<string>();
				rig.Manager.DeviceAdded += device => added.Add(device.GetDeviceId());
				// The foreign phone pings for five ping periods before ours starts; had discovery
				// taken it, the first id taken below would be other-phone.
				using (rig.StartPhone("Another.App", "other-phone"))
					Thread.Sleep(5 * PhoneRig.PING_MS);
				using (rig.StartPhone(PhoneRig.UID, "our-phone"))
				{
					string id;
					Assert.True(added.TryTake(out id, 3000));
					Assert.Equal("our-phone", id);
					// A single device in the store shows the other uid's pings added nothing.
					Assert.Equal(1, DeviceStore.GetInstance().Size());
				}
			}
		}

		// Discovery and the connection hear the same pings and share the store: a phone discovery added first is announced
		// by the connection too.
		[Fact]
		public void The_connection_announces_a_phone_discovery_found_first()
		{
			using (PhoneRig rig = new PhoneRig())
			{
				BlockingCollection<ObtaNo.BMDevice> added = new BlockingCollection<ObtaNo.BMDevice>();
				rig.Manager.DeviceAdded += added.Add;
				rig.Phone = rig.StartPhone(PhoneRig.UID, "phone-1");
				ObtaNo.BMDevice found, announced;
				Assert.True(added.TryTake(out found, 3000));

				// The connection starts only after discovery has added the phone, so the AVAILABLE
				// event it raises must carry that same device object.
				rig.StartConnection();

				Assert.True(rig.Available.TryTake(out announced, 3000));
				Assert.Same(found, announced);
			}
		}

		[Fact]
		public void A_connected_phones_string_reaches_a_string_channel()
		{
			using (PhoneRig rig = new PhoneRig())
			{
				TouchDevice phone = rig.ConnectPhone();
				StringChannel strings = new StringChannel(4, ConnectionReliability.UNRELIABLE);
				phone.AddChannel(strings);

				rig.Phone.SendString("pausegame");

				// Delivery runs on the library's threads, so the channel's value is polled for up
				// to about 3 s.
				Assert.True(PhoneRig.Until(() => strings.value == "pausegame"));
			}
		}

		[Fact]
		public void A_string_the_game_sends_reaches_the_phone()
		{
			using (PhoneRig rig = new PhoneRig())
			{
				rig.ConnectPhone();
				BlockingCollection<string> received = new BlockingCollection<string>();
				rig.Phone.StringReceived += received.Add;
				Packet packet = new Packet();
				packet.PacketType = PacketType.SENDMESSAGE;
				packet.Channel = 4;
				packet.Reliability = ConnectionReliability.RELIABLE;
				packet.Message = new StringLiteral("LevelSelect");

				// The game sends through the UnityDevice that StartConnection connected; the phone
				// raises StringReceived with the text.
				rig.Unity.Send(packet);

				string text;
				Assert.True(received.TryTake(out text, 3000));
				Assert.Equal("LevelSelect", text);
			}
		}

		// A TCP read may return part of a packet: the socket reads on until the whole packet is in.
		[Fact]
		public void A_packet_that_arrives_over_tcp_in_two_pieces_is_read_whole()
		{
			// A plain TcpListener accepts the ReliableSocket's connection, so the test can write
			// raw bytes into it.
			TcpListener phone = new TcpListener(IPAddress.Loopback, PhoneApp.GAME_PORT);
			phone.Start();
			ReliableSocket socket = new ReliableSocket();
			try
			{
				PacketCollector packets = new PacketCollector();
				socket.AddListener(packets);
				socket.ConnectSocket(new BMAddress(IPAddress.Loopback, PhoneApp.PHONE_PORT, PhoneApp.GAME_PORT));
				using (Socket game = phone.AcceptSocket())
				{
					Packet sent = Packet.CreatePacket(PacketType.DATA, new StringLiteral("selectlevel"));
					sent.DeviceId = "phone-1";
					sent.DeviceName = "Phone";
					byte[] buffer = sent.ToStream().Buffer;
					// The first 20 bytes go alone and the rest follow 50 ms later, so the socket's
					// first read ends part way into the packet; the collector must still get one
					// whole packet.
					game.Send(buffer, 0, 20, SocketFlags.None);
					Thread.Sleep(50);
					game.Send(buffer, 20, buffer.Length - 20, SocketFlags.None);

					Packet packet;
					Assert.True(packets.TryTake(out packet, 3000));
					Assert.Equal("selectlevel", ((StringLiteral)packet.Message).value);
				}
			}
			finally
			{
				socket.Dispose();
				phone.Stop();
			}
		}

		[Fact]
		public void A_multi_socket_sends_an_unreliable_packet_over_udp()
		{
			MultiSocket socket = new MultiSocket();
			using (UdpClient phone = new UdpClient(new IPEndPoint(IPAddress.Loopback, PhoneApp.PHONE_PORT)))
			{
				phone.Client.ReceiveTimeout = 3000;
				Packet sent = Packet.CreatePacket(PacketType.DATA, new StringLiteral("LevelSelect"));
				sent.DeviceId = "UnityPlayer1";
				sent.DeviceName = "UnityDevice";

				socket.Send(sent, new BMAddress(IPAddress.Loopback, PhoneApp.PHONE_PORT, PhoneApp.GAME_PORT));

				IPEndPoint from = null;
				// The datagram must match the packet's serialised stream byte for byte, with
				// nothing added around it.
				Assert.Equal(sent.ToStream().Buffer, phone.Receive(ref from));
			}
			socket.Dispose();
		}

		[Fact]
		public void A_phone_is_killed_only_once_silent_for_longer_than_the_alive_timeout()
		{
			using (PhoneRig rig = new PhoneRig())
			{
				rig.StartConnection();
				PhoneApp phone = rig.StartPhone(PhoneRig.UID, "phone-1");
				ConnectionState state;
				Assert.True(rig.States.TryTake(out state, 3000));
				Assert.Equal(ConnectionState.AVAILABLE, state);
				// While the phone keeps pinging, no further state change may come within three
				// times the alive limit.
				Assert.False(rig.States.TryTake(out state, 3 * ObtaNo.SettingsManager.MAX_ALIVE_TIMER), "state " + state);

				// Disposing the phone stops its pings; the next state must be DISCONNECTED and the
				// store must empty.
				phone.Dispose();

				Assert.True(rig.States.TryTake(out state, 3000));
				Assert.Equal(ConnectionState.DISCONNECTED, state);
				Assert.True(PhoneRig.Until(() => DeviceStore.GetInstance().Size() == 0));
			}
		}
	}
}
