using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.IO;
using Phone;

namespace Tests.Library
{
	/// <summary>
	/// A socket's listener that keeps the packets it is handed.
	/// </summary>
	public sealed class PacketCollector : BlockingCollection<Packet>, ISocketListener
	{
		public void ProcessPacket(Packet packet) { Add(packet); }
		public void SocketConnected(BMSocket socket, bool connected) { }
		public void SocketFailed(BMSocketException e) { }
	}

	/// <summary>
	/// The library on 127.0.0.1 with short timers, beside the phone stand-in (stubs/Phone) run
	/// in-process. Dispose stops every thread and socket it started, so ports 9050/9051 are free again.
	/// </summary>
	public sealed class PhoneRig : IDisposable
	{
		public const string UID = "Tests.Library";
		public const int PING_MS = 50;

		public DeviceManager Manager;
		public SmartConnection Connection;
		public UnityDevice Unity;
		public PhoneApp Phone;
		public readonly BlockingCollection<BMDevice> Available = new BlockingCollection<BMDevice>();
		public readonly BlockingCollection<ConnectionState> States = new BlockingCollection<ConnectionState>();

		private readonly object[] settings = { SettingsManager.UID, SettingsManager.BROADCAST_ADDRESS, SettingsManager.PING_TIMER_FREQ,
			SettingsManager.ALIVE_TIMER_FREQ, SettingsManager.MAX_ALIVE_TIMER, SettingsManager.MAX_KEEPALIVE_TIMER };

		public PhoneRig()
		{
			SettingsManager.UID = UID;
			SettingsManager.BROADCAST_ADDRESS = IPAddress.Loopback;
			SettingsManager.PING_TIMER_FREQ = PING_MS;
			SettingsManager.ALIVE_TIMER_FREQ = 50;
			SettingsManager.MAX_ALIVE_TIMER = 1000;
			SettingsManager.MAX_KEEPALIVE_TIMER = 1000;
			Manager = DeviceManager.GetInstance().Initialize(new UDPDiscoveryService(9051, 9050));
			Manager.Start();
		}

		/// <summary>
		/// As the game starts it: the connection after discovery, pinging phones in the name of a UnityDevice.
		/// </summary>
		public void StartConnection()
		{
			Connection = SmartConnection.GetInstance();
			Connection.DeviceStateChange += (connection, device, from, to) => {
				States.Add(to);
				if (to == ConnectionState.AVAILABLE) Available.Add(device);
			};
			if (!Connection.EstablishConnection()) throw new InvalidOperationException("no connection");
			Unity = new UnityDevice("UnityDevice", "UnityPlayer1");
			Connection.ConnectDevice(Unity);
		}

		public PhoneApp StartPhone(string uid, string id)
		{
			return new PhoneApp(uid, IPAddress.Loopback, id, "Phone", PING_MS);
		}

		/// <summary>
		/// Starts the connection and a phone, and connects the phone once it is available.
		/// </summary>
		public TouchDevice ConnectPhone()
		{
			StartConnection();
			Phone = StartPhone(UID, "phone-1");
			BMDevice device;
			if (!Available.TryTake(out device, 3000)) throw new TimeoutException("no phone available");
			Connection.ConnectDevice(device);
			if (!Phone.WaitConnected(3000) || device.GetConnectionState() != ConnectionState.CONNECTED)
				throw new TimeoutException("phone not connected");
			return (TouchDevice)device;
		}

		public static bool Until(Func<bool> condition)
		{
			for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(10);
			return condition();
		}

		public void Dispose()
		{
			if (Phone != null) Phone.Dispose();
			Manager.Dispose();
			if (Connection != null) Connection.Dispose();
			// The sockets' queue threads finish the packets they hold within a pass; then the store is emptied.
			Thread.Sleep(50);
			DeviceStore.GetInstance().Dispose();
			SettingsManager.UID = (string)settings[0];
			SettingsManager.BROADCAST_ADDRESS = (IPAddress)settings[1];
			SettingsManager.PING_TIMER_FREQ = (int)settings[2];
			SettingsManager.ALIVE_TIMER_FREQ = (int)settings[3];
			SettingsManager.MAX_ALIVE_TIMER = (int)settings[4];
			SettingsManager.MAX_KEEPALIVE_TIMER = (int)settings[5];
		}
	}
}
