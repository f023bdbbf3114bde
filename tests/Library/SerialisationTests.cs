/*
 * Checks the binary format by writing objects into a BMStream and reading them back: packets
 * carrying a touch set or a string, a method invocation, and a cut-short buffer. Also checks that
 * a cleared device store takes devices again and that a SafeDictionary can be enumerated while
 * another thread writes it.
 */
using System.Collections.Generic;
using System.Threading;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.IO;
using ObtaNo.Util;
using Xunit;

namespace Tests.Library
{
	public class SerialisationTests
	{
		static Packet RoundTrip(Packet packet)
		{
			packet.DeviceName = "Phone";
			// A fresh stream over the buffer reads from the start, as a receiver would; DeviceName
			// is set first because the packet's string form ends with it.
			return (Packet)new BMStream(packet.ToStream().Buffer).ReadObject();
		}

		[Fact]
		public void Packets_read_back_their_fields_and_their_touches_or_string()
		{
			TouchState touch = new TouchState();
			touch.position = new Point(12.5f, 300.25f);
			touch.phase = TouchPhase.Moved;
			touch.touchID = 7;
			BMStream touches = new BMStream();
			// The leading 1 serves as the touch count ahead of the single touch that follows.
			touches.WriteInt(1);
			touch.WriteExternal(touches);
			TouchSet set = new TouchSet();
			set.ReadExternal(new BMStream(touches.Buffer));
			Packet packet = Packet.CreatePacket(PacketType.DATA, set);
			packet.Channel = 2;
			packet.Sequence = 41;
			packet.TimeStamp = 1234.5;
			packet.DeviceType = DeviceType.iPhone;
			packet.DeviceId = "phone-1";

			Packet read = RoundTrip(packet);

			// The string form gives channel, sequence, timestamp, a 0, packet type, device type,
			// id and name, in that order.
			Assert.Equal("2 41 1234.5 0 DATA iPhone phone-1 Phone", read.ToString());
			TouchState readTouch = ((TouchSet)read.Message).Touches[0];
			Assert.Equal(new[] { 12.5f, 300.25f }, new[] { readTouch.position.x, readTouch.position.y });
			Assert.Equal(TouchPhase.Moved, readTouch.phase);
			Assert.Equal(7, readTouch.touchID);

			// A non-ASCII character checks that strings come back intact after encoding.
			Assert.Equal("powerup é", ((StringLiteral)RoundTrip(Packet.CreatePacket(PacketType.SENDMESSAGE, new StringLiteral("powerup é"))).Message).value);
		}

		[Fact]
		public void An_invocation_reads_back_its_parameters()
		{
			BMStream stream = new BMStream();
			stream.WriteObject(new BMInvoke(3, "vibrate", new object[] { 5, -1.5f, 2.25, "é!" }));

			BMInvoke read = (BMInvoke)new BMStream(stream.Buffer).ReadObject();

			Assert.Equal("vibrate", read.Method);
			Assert.Equal(new object[] { 5, -1.5f, 2.25, "é!" }, read.Params);
		}

		[Fact]
		public void A_message_cut_short_fails_to_read_rather_than_reading_half()
		{
			BMStream stream = new BMStream();
			stream.WriteObject(new BMInvoke(3, "vibrate", new object[] { 5 }));
			// Dropping the last two bytes leaves the invocation incomplete, and reading it must
			// throw instead of returning part of an object.
			byte[] cut = new byte[stream.Size - 2];
			System.Array.Copy(stream.Buffer, cut, cut.Length);

			Assert.ThrowsAny<System.Exception>(() => new BMStream(cut).ReadObject());
		}

		[Fact]
		public void A_cleared_device_store_takes_devices_again()
		{
			IDeviceStore store = DeviceStore.GetInstance();
			store.AddDevice(new iPhone("Phone", "phone-1"));
			store.Clear();

			store.AddDevice(new iPhone("Phone", "phone-2"));

			Assert.Equal(1, store.Size());
			store.Dispose();
		}

		[Fact]
		public void A_safe_dictionary_is_read_while_another_thread_writes_it()
		{
			SafeDictionary<int, int> entries = new SafeDictionary<int, int>();
			Thread writer = new Thread(() => {
				for (int i = 0; i < 100000; i++) { entries[i % 64] = i; entries.Remove((i + 32) % 64); }
			});
			writer.Start();
			long sum = 0;
			while (writer.IsAlive) {
				foreach (int key in entries.Keys) sum += key;
				foreach (KeyValuePair<int, int> entry in entries) sum += entry.Value;
			}
			Assert.True(sum >= 0);
		}
	}
}
