// Stand-in for the phone app's controller side: announces the phone, accepts the game, sends input, takes the game's strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Phone
{
	/// <summary>
	/// The phone side of the library's protocol. The phone pings the game on UDP (target:9051) every
	/// pingMs (a loopback target by broadcast to 127.255.255.255:9051, which, as a broadcast over a
	/// network, every socket on the port hears), hears the game's pings and echoes on UDP 9050, and
	/// takes the game's TCP connection on 9051, over which it sends touches, acceleration and strings
	/// and receives ACKs and strings. Every packet is a serialised Packet in a whole 1024-byte buffer, little-endian.
	/// </summary>
	public class PhoneApp : IDisposable
	{
		public const int GAME_PORT = 9051, PHONE_PORT = 9050, BUFFER_SIZE = 1024;
		// DeviceType.iPhone, PacketType values and BMRegistry ids as the library numbers them.
		const int IPHONE = 2;
		const int DATA = 0, PING = 1, ACK = 2;
		const short PACKET = 0, ADDRESS = 1, ACCELERATION = 5, TOUCHES = 6, PING_MESSAGE = 11, STRING = 12;
		const int ACCELERATION_CHANNEL = 1, TOUCH_CHANNEL = 2, STRING_CHANNEL = 4;

		public event Action<string> Print;
		public event Action<string> StringReceived;

		readonly string uid, id, name;
		readonly IPAddress target;
		readonly UdpClient udp;
		readonly TcpListener listener;
		readonly Timer pinger;
		readonly Thread udpThread, tcpThread;
		readonly object sendLock = new object();
		readonly HashSet<string> gamesFound = new HashSet<string>();
		readonly Dictionary<int, int> sequences = new Dictionary<int, int>();
		readonly ManualResetEventSlim connected = new ManualResetEventSlim();
		Socket game;
		volatile bool closing;

		public PhoneApp(string uid, IPAddress target, string id, string name, int pingMs)
		{
			this.uid = uid;
			this.target = target;
			this.id = id;
			this.name = name;
			udp = new UdpClient();
			udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			udp.Client.Bind(new IPEndPoint(IPAddress.Any, PHONE_PORT));
			listener = new TcpListener(IPAddress.Any, GAME_PORT);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			udpThread = new Thread(ReadUdp);
			udpThread.Start();
			tcpThread = new Thread(AcceptGames);
			tcpThread.Start();
			udp.EnableBroadcast = true;
			pinger = new Timer(SendPing, null, 0, pingMs);
		}

		public bool WaitConnected(int milliseconds)
		{
			return connected.Wait(milliseconds);
		}

		/// <summary>
		/// The phone's ping: a PING packet carrying PingMessage(uid, the phone's address).
		/// </summary>
		void SendPing(object state)
		{
			byte[] packet = Packet(PING, 0, 0, w => {
				WriteHeader(w, PING_MESSAGE);
				WriteUTF(w, uid);
				WriteHeader(w, ADDRESS);
				WriteUTF(w, target.ToString());
				w.Write(PHONE_PORT);
				w.Write(GAME_PORT);
			});
			try {
				udp.Send(packet, packet.Length, new IPEndPoint(IPAddress.IsLoopback(target) ? IPAddress.Parse("127.255.255.255") : target, GAME_PORT));
			} catch (Exception e) {
				if (!closing) Say("ping failed: " + e.Message);
			}
		}

		void ReadUdp()
		{
			while (!closing) {
				try {
					IPEndPoint from = null;
					Received(udp.Receive(ref from), false);
				} catch (Exception e) {
					if (!closing) Say("udp: " + e.Message);
				}
			}
		}

		void AcceptGames()
		{
			while (!closing) {
				Socket socket;
				try {
					socket = listener.AcceptSocket();
				} catch (Exception) {
					break;
				}
				lock (sendLock) {
					if (game != null) game.Close();
					game = socket;
					sequences.Clear();
				}
				Say("connected by the game at " + socket.RemoteEndPoint);
				connected.Set();
				new Thread(() => ReadGame(socket)).Start();
			}
		}

		void ReadGame(Socket socket)
		{
			byte[] frame = new byte[BUFFER_SIZE];
			try {
				while (!closing) {
					int got = 0;
					while (got < BUFFER_SIZE) {
						int n = socket.Receive(frame, got, BUFFER_SIZE - got, SocketFlags.None);
						if (n == 0) throw new EndOfStreamException();
						got += n;
					}
					Received(frame, true);
				}
			} catch (Exception) {
			}
			lock (sendLock) {
				if (game == socket) {
					game = null;
					connected.Reset();
					if (!closing) Say("the game disconnected");
				}
			}
			socket.Close();
		}

		/// <summary>
		/// Reads one serialised Packet: its fields, then the message it carries, if any.
		/// </summary>
		void Received(byte[] buffer, bool fromGame)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(buffer));
			ReadUTF(r);
			if (r.ReadInt16() != PACKET) return;
			r.ReadInt32(); // channel
			r.ReadInt32(); // sequence
			r.ReadDouble(); // timestamp
			r.ReadDouble(); // rtt
			int packetType = r.ReadInt32();
			r.ReadInt32(); // device type
			string deviceId = ReadUTF(r);
			string deviceName = ReadUTF(r);
			short message = -1;
			if (r.ReadBoolean()) {
				ReadUTF(r);
				message = r.ReadInt16();
			}
			if (packetType == PING && message == PING_MESSAGE) {
				string pingUid = ReadUTF(r);
				ReadUTF(r);
				r.ReadInt16();
				string address = ReadUTF(r);
				int unreliablePort = r.ReadInt32();
				int reliablePort = r.ReadInt32();
				if (pingUid == uid && gamesFound.Add(deviceId))
					Say("found game " + deviceName + " (" + deviceId + ") at " + address + " udp " + unreliablePort + " tcp " + reliablePort);
			} else if (fromGame && packetType == ACK) {
				SendToGame(Packet(ACK, 0, 0, null));
			} else if (fromGame && message == STRING) {
				string text = ReadUTF(r);
				Say("game says: " + text);
				if (StringReceived != null) StringReceived(text);
			}
		}

		public void SendTouch(float x, float y, int phase, int touchId)
		{
			SendData(TOUCH_CHANNEL, TOUCHES, w => { w.Write(1); w.Write(x); w.Write(y); w.Write(phase); w.Write(touchId); });
		}

		/// <summary>
		/// A touch set with no touches: the touches sent before are gone.
		/// </summary>
		public void SendNoTouches()
		{
			SendData(TOUCH_CHANNEL, TOUCHES, w => w.Write(0));
		}

		public void SendAcceleration(float x, float y, float z)
		{
			SendData(ACCELERATION_CHANNEL, ACCELERATION, w => { w.Write(x); w.Write(y); w.Write(z); });
		}

		public void SendString(string text)
		{
			SendData(STRING_CHANNEL, STRING, w => WriteUTF(w, text));
		}

		void SendData(int channel, short type, Action<BinaryWriter> body)
		{
			int sequence;
			lock (sendLock) {
				sequences.TryGetValue(channel, out sequence);
				sequences[channel] = ++sequence;
			}
			if (!SendToGame(Packet(DATA, channel, sequence, w => { WriteHeader(w, type); body(w); })))
				Say("not connected to a game: not sent");
		}

		bool SendToGame(byte[] packet)
		{
			lock (sendLock) {
				if (game == null) return false;
				try {
					game.Send(packet);
					return true;
				} catch (SocketException) {
					return false;
				}
			}
		}

		/// <summary>
		/// Packet.WriteExternal wrapped as BMStream.WriteObject writes it, in a whole buffer.
		/// </summary>
		byte[] Packet(int packetType, int channel, int sequence, Action<BinaryWriter> message)
		{
			byte[] buffer = new byte[BUFFER_SIZE];
			BinaryWriter w = new BinaryWriter(new MemoryStream(buffer));
			WriteHeader(w, PACKET);
			w.Write(channel);
			w.Write(sequence);
			w.Write((double)Environment.TickCount64);
			w.Write(0.0); // rtt
			w.Write(packetType);
			w.Write(IPHONE);
			WriteUTF(w, id);
			WriteUTF(w, name);
			w.Write(message != null);
			if (message != null) message(w);
			return buffer;
		}

		/// <summary>
		/// The object header BMStream writes before a registered type: the "@" tag and its id.
		/// </summary>
		static void WriteHeader(BinaryWriter w, short type)
		{
			WriteUTF(w, "@");
			w.Write(type);
		}

		static void WriteUTF(BinaryWriter w, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			w.Write((short)bytes.Length);
			w.Write(bytes);
		}

		static string ReadUTF(BinaryReader r)
		{
			return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt16()));
		}

		void Say(string line)
		{
			if (Print != null) Print(line);
		}

		public void Dispose()
		{
			closing = true;
			pinger.Dispose();
			udp.Close();
			listener.Stop();
			lock (sendLock) {
				if (game != null) game.Close();
			}
			udpThread.Join();
			tcpThread.Join();
		}
	}
}
