/*
 * Wraps one socket whose incoming packets are forwarded to the INetConnection set through
 * Connection. BroadcastInterface binds a BMBroadcastSocket and forwards only PING packets, while
 * DeviceInterface binds an UnreliableSocket and forwards everything except PINGs. Both create and
 * bind their socket from the constructor and log, rather than throw, any failure while binding or
 * starting to receive. SendTo runs the WriteHeader hook, empty here, before handing the packet to
 * the socket.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
    //This class's primary function is to create a generic interface for sending and receiving packet information.
    public abstract class NetInterface : ISocketListener, IDisposable
    {
        private static ILogger log = LoggerFactory.GetLogger("BMNetInterface");

        /// <summary>
        /// Shared static port counters. The NextAvailable properties return the current value and
        /// then advance it: the first read of NextAvailableSendPort gives 9051 and leaves 9052.
        /// </summary>
        public static int CURRENT_SEND_PORT = 9051;
        public static int CURRENT_RECEIVE_PORT = 9050;

        //The local address on which this interface exists (ip/sport/dport)
        protected BMSocket socket;
        protected BMAddress localAddress;

        //Keep track of connections from devices
        
        INetConnection connection;
        

        public NetInterface() { }
        public NetInterface(BMAddress localAddress)
        {
            this.localAddress = localAddress;
        }

        //Create the appropriate sockets on localhost
        public virtual void CreateSocket(BMAddress localAddress)
        {

        }

        #region ISocketListener

        /// <summary>
        /// Packets that arrive before Connection is set are logged and dropped.
        /// </summary>
        public virtual void ProcessPacket(Packet packet)
        {
            if (connection != null)
            {
                connection.ProcessPacket(packet);
            }
            else
            {
                log.Debug("CONNECTION IS NULL");
            }
        }

        public void SocketConnected(BMSocket socket, bool connected) { }

        public virtual void SendTo(Packet packet, BMAddress address)
        {
            WriteHeader(packet);
            // Needs socket to be set. The base constructors leave it null, and only a subclass's
            // CreateSocket assigns it.
            socket.Send(packet, address);
        }

        protected virtual void WriteHeader(Packet packet)
        {
        }
        #endregion

        public virtual void Dispose()
        {
            if (socket != null)
            {
                socket.Dispose();
            }
        }

        /// <summary>
        /// Write-only: the connection is set once after construction and then read only by
        /// ProcessPacket.
        /// </summary>
        public INetConnection Connection
        {
            set
            {
                connection = value;
            }
        }

        public virtual void SocketFailed(BMSocketException e)
        {

        }

        public static int NextAvailableSendPort
        {
            get
            {
                return CURRENT_SEND_PORT++;
            }
        }

        public static int NextAvailableReceivePort
        {
            get
            {
                return CURRENT_RECEIVE_PORT++;
            }
        }

        public BMAddress GetLocalAddress()
        {
            return localAddress;
        }

    }

    class BroadcastInterface : NetInterface
    {

        private static ILogger logger = LoggerFactory.GetLogger("BroadcastInterface");

        public BroadcastInterface(BMAddress address) : base(address) 
        {
            // Runs from the constructor after the base has stored localAddress, so packets can
            // arrive before the caller sets Connection.
            CreateSocket(address);
        }
        

        public override void CreateSocket(BMAddress localAddress)
        {
            // The field is assigned before binding, so if binding fails and is logged, the
            // interface still holds the socket and Dispose still closes it.
            socket = new BMBroadcastSocket();
            try
            {
                //Bind a udp socket to this listener, then wait for packets.
                socket.BindSocket(localAddress);
                socket.AddListener(this);
                socket.BeginWaitingForData();
            }
            catch (SocketException ex)
            {
                logger.Error("Problem Creating ObtaNo socket ({0}) - {1}", ex.ErrorCode, ex.Message);
            }
            catch (Exception ex)
            {
                logger.Error("A Non-Socket Exception has occured while trying to create the socket \n{0}", ex.Message);
            }

        }

        public override void ProcessPacket(Packet packet)
        {
            // Only PINGs are forwarded; every other type arriving on the broadcast socket is
            // dropped.
            if (packet.PacketType != PacketType.PING) return;
            base.ProcessPacket(packet);
        }
    }

    class DeviceInterface : NetInterface
    {
        private static ILogger logger = LoggerFactory.GetLogger("BroadcastInterface");

        public DeviceInterface(BMAddress address) : base(address) 
        {
            CreateSocket(address);
        }

        public override void CreateSocket(BMAddress localAddress)
        {
            socket = new UnreliableSocket();
            try
            {
                //Bind a udp socket to this listener, then wait for packets.
                socket.BindSocket(localAddress);
                socket.AddListener(this);
                socket.BeginWaitingForData();
            }
            catch (SocketException ex)
            {
                logger.Error("Problem Creating ObtaNo socket ({0}) - {1}", ex.ErrorCode, ex.Message);
            }
            catch (Exception ex)
            {
                logger.Error("A Non-Socket Exception has occured while trying to create the socket \n{0}", ex.Message);
            }

        }

        public override void ProcessPacket(Packet packet)
        {
            // The complement of BroadcastInterface's filter: every type except PING is forwarded.
            if (packet.PacketType == PacketType.PING) return;
            base.ProcessPacket(packet);
        }
    }
}
