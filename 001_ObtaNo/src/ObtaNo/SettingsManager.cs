using System.Net;

namespace ObtaNo
{
	/// <summary>
	/// Protocol settings read by the sockets, timers and discovery. Times are in milliseconds.
	/// They are plain fields, so a caller may change them before it creates the parts that read them.
	/// </summary>
	public static class SettingsManager
	{
		/// <summary>
		/// Size of the buffer every packet is written into; the whole buffer is sent, and a receiver
		/// reads 1024 bytes at a time.
		/// </summary>
		public static int WRITE_BUFFER_SIZE = 1024;

		/// <summary>
		/// A connected device that has not been heard from for this long is killed.
		/// </summary>
		public static int MAX_KEEPALIVE_TIMER = 5000;

		/// <summary>
		/// A device that is not connected and has not pinged for this long is killed.
		/// </summary>
		public static int MAX_ALIVE_TIMER = 3000;

		/// <summary>
		/// How often the alive timers look for devices to kill.
		/// </summary>
		public static int ALIVE_TIMER_FREQ = 1000;

		/// <summary>
		/// Pauses of a socket's queue threads between two passes over the send and receive queues.
		/// </summary>
		public static int READ_SEND_QUEUE_RATE = 10;
		public static int READ_RECEIVE_QUEUE_RATE = 10;

		/// <summary>
		/// How often the game's own devices are pinged to the broadcast target.
		/// </summary>
		public static int PING_TIMER_FREQ = 1000;

		/// <summary>
		/// The application's id; discovery ignores pings that carry another one.
		/// </summary>
		public static string UID = "";

		/// <summary>
		/// Where pings and echoes are sent: the limited broadcast address by default. A game and
		/// phone on one machine set 127.0.0.1.
		/// </summary>
		public static IPAddress BROADCAST_ADDRESS = IPAddress.Broadcast;
	}
}
