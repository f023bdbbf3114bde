using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.IO;
using UnityEngine;

/// <summary>
/// How a game uses the phone-controller library: find phones, connect one, read its touches, tilt
/// and strings, answer it, and take the phone's events on the main thread. Run it beside
/// stubs/Phone on this machine: dotnet run --project examples/PhoneExample -- [UID]
/// It stops when the phone has gone quiet for SettingsManager.MAX_KEEPALIVE_TIMER, or after a minute.
/// </summary>
public static class PhoneExample
{
	/// <summary>
	/// Raises the phone's events from the network threads; UnityMessengerService hands them to the
	/// main thread.
	/// </summary>
	class PhoneEvents : BMInternalMessenger
	{
		public event BMInternalMessageEvent BMInternalMessage;

		public void Raise(string messageId, object value)
		{
			BMInternalMessage(this, messageId, value);
		}
	}

	public static int Main(string[] args)
	{
		SettingsManager.UID = args.Length > 0 ? args[0] : "ObtaNoGame";
		SettingsManager.BROADCAST_ADDRESS = IPAddress.Loopback; // pings stay on this machine

		GameObject host = new GameObject("ObtaNo");
		UnityMessengerService messenger = host.AddComponent<UnityMessengerService>();
		UnityTouchManager touchManager = host.AddComponent<UnityTouchManager>();
		PhoneEvents phoneEvents = new PhoneEvents();
		messenger.AddMessenger(phoneEvents);
		messenger.InternalMessage += (sender, messageId, values) =>
			Say("main thread " + Thread.CurrentThread.ManagedThreadId + " got " + messageId + " " + values[0]);

		DeviceManager manager = DeviceManager.GetInstance().Initialize(new UDPDiscoveryService(9051, 9050));
		manager.Start();
		SmartConnection connection = SmartConnection.GetInstance();
		ConcurrentQueue<BMDevice> available = new ConcurrentQueue<BMDevice>();
		bool gone = false;
		connection.DeviceStateChange += (c, device, from, to) => {
			Say(device.GetDeviceName() + " (" + device.GetDeviceId() + ") " + from + " -> " + to);
			if (to == ConnectionState.AVAILABLE) available.Enqueue(device);
			if (to == ConnectionState.DISCONNECTED) gone = true;
		};
		connection.ServerError += e => Say("server error " + e.type + ": " + e.message);
		if (!connection.EstablishConnection())
		{
			manager.Dispose();
			connection.Dispose();
			return 1;
		}
		UnityDevice unity = new UnityDevice("UnityDevice", "UnityPlayer1");
		connection.ConnectDevice(unity); // the connection pings the phones in the game's name
		Say("main thread is " + Thread.CurrentThread.ManagedThreadId + "; waiting for a phone with UID " + SettingsManager.UID);

		TouchDevice phone = null;
		StringChannel strings = null;
		string touchesSeen = "";
		for (int frame = 0; frame < 60 * 60 && !gone; frame++)
		{
			BMDevice found;
			if (phone == null && available.TryDequeue(out found))
			{
				phone = (TouchDevice)found;
				phone.TouchManager = touchManager;
				phone.TouchChanged += (s, e) => phoneEvents.Raise("touches", e.TouchSet.Touches.Length);
				phone.AccelerationChanged += (s, e) => phoneEvents.Raise("acceleration", e.AccelerationState.ToVector3());
				strings = new StringChannel(4, ConnectionReliability.UNRELIABLE);
				phone.AddChannel(strings);
				connection.ConnectDevice(phone);
			}
			if (strings != null && strings.value != "")
			{
				string text = strings.value;
				strings.value = "";
				Say("phone says " + text + "; answering");
				Packet packet = new Packet();
				packet.PacketType = PacketType.SENDMESSAGE;
				packet.Channel = 4;
				packet.Message = new StringLiteral("got " + text);
				unity.Send(packet);
			}
			// Read before the frame: an ended touch is there until the frame's LateUpdate drops it.
			string touches = "";
			foreach (TouchState t in touchManager.touches)
				touches += " " + t.touchID + ":" + t.phase + "@" + t.position.x + "," + t.position.y;
			if (touches != touchesSeen)
				Say("frame " + Time.frameCount + " touch manager holds" + (touches == "" ? " nothing" : touches));
			touchesSeen = touches;
			Engine.Step();
			Thread.Sleep(16);
		}

		manager.Dispose();
		connection.Dispose();
		DeviceStore.GetInstance().Dispose();
		return 0;
	}

	static void Say(string line)
	{
		Engine.Print("example: " + line);
	}
}
