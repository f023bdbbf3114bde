using System;
using System.Net;

using UnityEngine;

using ObtaNo.Util.Logging;
using ObtaNo.Util;

namespace ObtaNo.IO
{

	/// <summary>
	/// This class is capable of managing the IO for a single socket.
	/// </summary>
	public abstract class NetChannel : IDisposable
	{
        protected NetInterface netInterface;

		/// <summary>
		/// What is the remote address we are taking to?
		/// </summary>
		public BMAddress address;
		
		
		/// <summary>
		/// The state of the connection (see <see cref="ObtaNo.IO.ConnectionState"/>
		/// </summary>
        public ConnectionState connectionState = ConnectionState.NOT_CONNECTED;
		
		
		/// <summary>
		/// The reliability of this channel (see <see cref="ObtaNo.IO.ConnectionReliability"/>
		/// </summary>
		protected ConnectionReliability reliability = ConnectionReliability.UNRELIABLE;
		
		
		/// <summary>
		/// The next sequence number being sent
		/// </summary>
        private int localSequence = 0;

	
		/// <summary>
		/// The last sequence number received
		/// </summary>
        private int remoteSequence = -1;
		
	

		/// <summary>
		/// Tracks which packets have been acknowledged
		/// </summary>
        private Bitfield ackBitfield = new Bitfield(32);
		
		
		/// <summary>
		/// The logger.
		/// </summary>
        private static ILogger log = LoggerFactory.GetLogger("BMNetChannel");
		
		
		/// <summary>
		/// What is the channel number for this channel?
		/// </summary>
        private int channel = 0;

        // Net device
        private BMDevice device;

        /// <summary>
        /// Each channel keeps its own send and receive sequence numbers. Subclasses get packets
        /// through ReadPacket only after the state and ordering checks in ReadRawPacket.
        /// </summary>
        private INetConnection connection;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ObtaNo.IO.NetChannel"/> class.
		/// </summary>
		public NetChannel (int channel)
		{
			this.channel = channel;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="ObtaNo.IO.NetChannel"/> class.
        /// </summary>
        public NetChannel(BMAddress address, int channel)
        {
            this.address = address;
            this.channel = channel;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="ObtaNo.IO.NetChannel"/> class.
		/// </summary>
		/// <param name='address'>
		/// Address.
		/// </param>
        public NetChannel(IPAddress address, int channel)
        {
            this.address = new BMAddress(address);
            this.channel = channel;
        }



        public INetConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }


		/// <summary>
		/// Reads the packet.
		/// </summary>
		/// <param name='packet'>
		/// Packet.
		/// </param>
        public abstract void ReadPacket(Packet packet);


        public virtual void ReadRawPacket(Packet packet, BMDevice d)
        {
            // Packets are dropped until Connect has run and after disconnection. d is used in the
            // log message, so it must not be null.
            if (this.ConnectionState == ConnectionState.NOT_CONNECTED ||
                this.ConnectionState == ConnectionState.DISCONNECTED)
            {
                log.Warn("Dropping Packet -- " + this.ConnectionState + " " + d.GetConnectionState());
            }
            else
            {
                // remoteSequence starts at -1, so the first packet with sequence 0 or more is
                // accepted. With >=, after 5 a repeated 5 is delivered again, while 4 is dropped.
                if (packet.Sequence >= this.remoteSequence)
                {
                    this.remoteSequence = packet.Sequence;
                    this.ReadPacket(packet);
                }
                else
                {
                    // Drop because we already have a more up to date
                    // sequence
                    log.Warn("Dropping Late Packet, {0} - {1}: {2}", packet.Sequence, remoteSequence, Device.GetDeviceName());
                }
            }
        }
		
		
		/// <summary>
		/// Send the specified packet.
		/// </summary>
		/// <param name='packet'>
		/// Packet.
		/// </param>
		public void SendPacket(Packet packet)
		{
            // WriteHeader and Send each advance localSequence. Starting from 0, WriteHeader sets
            // 1, then Send sets 1 again and leaves the counter at 2, so consecutive packets carry
            // 1, 3, 5.
            WriteHeader(packet);
            Send(packet);
		}

        public void SendPacketToAddress(Packet packet, BMAddress address)
        {
            WriteHeader(packet);
            SendToAddress(packet, address);
        }
		
		/**
		 * Connect to the target. Must have an address already.
		 */ 
		public void Connect ()
		{
			// Only raises the state, and relies on ConnectionState values below CONNECTED
			// comparing lower. A channel already at or past CONNECTED keeps its state.
			if (connectionState < ConnectionState.CONNECTED) {
				connectionState = ConnectionState.CONNECTED;
			}
		}
		
		/**
		 * Actually send the packet. Can be changed and written to by the caller.
		 */		
		protected void Send(Packet packet)
		{
			// With no device nothing is sent, and the sequence stays at the value WriteHeader gave
			// it.
			if (device != null) {
                packet.Sequence = localSequence++;
                device.Send(packet);
			}
		}

        // Send to the address in the packet
        protected void SendToAddress(Packet packet, BMAddress address)
        {
            if (device != null)
            {
                packet.Sequence = localSequence++;
                Debug.Log("sending to addres: " + address.address);
                device.SendToAddress(packet, address);
            }
        }

		/**
		 * Read the header and do anything else such as switch to a reliable
		 * channel based on the reliability value of this packet
		 */

		protected void ReadHeader (BMStream stream)
		{
		}
		
		
		/**
		 * Actually writes the header to the passed packet
		 */ 
		protected void WriteHeader(Packet packet)
		{
			packet.Channel = channel;
			packet.Sequence = ++localSequence;
			// Reliability is stamped on every packet from the channel's field, so subclasses set
			// it before sending, as TouchConnection does in its constructor.
			packet.Reliability = reliability;
		}


		#region IDisposable implementation


		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		public void Dispose ()
		{
			// Only the interface reference is cleared. The device and connection stay set.
			netInterface = null;
		}
		#endregion
		
		#region Getters and Setters

        public ConnectionState ConnectionState {
            get { return connectionState; }
        }
		
		public BMAddress Address {
			get { return address; }
		}
		
		public ConnectionReliability Reliability {
			get { return reliability; }
		}

		public int Channel {
			get { return channel; }
			set { channel = value; }
		}

        public BMDevice Device
        {
            get { return device; }
            set { device = value; }
        }
		#endregion
	}

}
