using ObtaNo.Util.Logging;
using ObtaNo.IO;
using ObtaNo.Devices;

namespace ObtaNo.Devices
{
	/**
	 * The class for managing and processing touch packets and communication
	 * and setup with listeners.
	 */ 
	/// <summary>
	/// The Touch specific connection part, will receive touch packets
	/// and fire events, turn them into the right type
	/// </summary>

	public class TouchConnection : NetChannel
	{
		/// <summary>
		/// The logger.
		/// </summary>
        private static ILogger log = LoggerFactory.GetLogger("TouchConnection");

        public event TouchReceivedEventHandler TouchReceived;


		/// <summary>
		/// Initializes a new instance of the <see cref="ObtaNo.Devices.TouchConnection"/> class.
		/// </summary>
		public TouchConnection(int channel) : base(channel)
		{
            // Touches use a reliable, ordered channel. Connect runs at once so ReadRawPacket does
            // not drop incoming packets as NOT_CONNECTED.
            reliability  = ConnectionReliability.RELIABLE_ORDERED;
            Connect();
		}
		
		#region NetChannel overrides
		
		/// <summary>
		/// Reads the packet.
		/// </summary>
		/// <param name='packet'>
		/// Packet.
		/// </param>
		public override void ReadPacket(Packet packet)
		{
            // A packet is forwarded only if a handler is subscribed and it has a message. Having
            // no listeners also ends in the warning below.
            if (TouchReceived != null && packet.Message != null) {


                // The message must be a TouchSet, or the cast throws InvalidCastException.
                TouchSet set = (TouchSet)packet.Message;
                TouchReceived(this, new TouchChangedEventArgs(set));
            }
            else
            {
                log.Warn("Discarding a Packet sans Message");
            }
		}

		
		#endregion
	}
}
