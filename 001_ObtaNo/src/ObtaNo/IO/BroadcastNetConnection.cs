/*
 * Singleton connection that finds devices from UDP broadcast pings and moves them from
 * NOT_CONNECTED through AVAILABLE to CONNECTED. A BroadcastInterface forwards incoming pings to
 * ProcessPacket. PingReceived adds or adopts the device, stamps its alive time and echoes the
 * packet to the broadcast address. ConnectDevice is called twice per device: first it puts the
 * device on the ping list, then it connects it over the shared reliable deviceSocket and puts it
 * on the ack list. An ACK reply or a socket connection marks the device CONNECTED and raises
 * DeviceStateChange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.Util.Logging;
using ObtaNo.IO;

namespace ObtaNo.IO
{
    public class BroadcastNetConnection : AbstractNetConnection, ISocketListener
    {
        //Device State Changed Event Handler
        public event DeviceConnectionStateEvent DeviceStateChange;

        private static ILogger logger = LoggerFactory.GetLogger("BroadcastConnection");

        /// <summary>
        /// Counts constructor runs and is used only in the debug log.
        /// </summary>
        private static int COUNT = 0;

        //The interface on which this connection sends broadcast information out to the devices.
        private NetInterface broadcastInterface;

        protected BMSocket deviceSocket;

        //Broadcasting Address
        private BMAddress broadcastAddress;

        /// <summary>
        /// This machine's address on the current static ports. It binds deviceSocket and is carried
        /// in every PingMessage and AckPacket sent.
        /// </summary>
        private BMAddress deviceAddress;
        
        //Device PingList timer
        private Timer pingListTimer;

        //Device AckList timer
        private Timer ackListTimer;
        
        //List of Devices receiving PING packets
        private IList<BMDevice> pingList = new List<BMDevice>();

        //List of Devices receiving ACK packets
        private IList<BMDevice> ackList;


        //This is a singleton class, so the first time you call the static GetInstance
        //it calls the constructor which creates a new BroadcastNetConnection;
        //After that, instance is not-null, so it just returns instance.
        private static INetConnection instance;

        //Not in the business of keeping track of sequence numbers right now.
        int localSequence = 0;

        /// <summary>
        /// Builds the connection on first use. Dispose sets instance back to null, so a call after
        /// Dispose builds a new connection with new sockets and timers.
        /// </summary>
        public static INetConnection GetInstance()
        {
            INetConnection i = instance == null ? new BroadcastNetConnection() : instance;
            instance = i;

            return i;
        }

        public override void SendPacketToAllDevices(Packet packet)
        {
            // Sends over deviceSocket to each CONNECTED device in a copy of the store; devices in
            // other states get nothing.
            foreach (BMDevice device in deviceStore.ToList())
                if (device.GetConnectionState() == ConnectionState.CONNECTED)
                    SendPacket(packet, device.GetAddress());
        }

        /// <summary>
        /// Field initializers have already created pingList, and the base constructor has already
        /// started the alive timer before this body runs.
        /// </summary>
        public BroadcastNetConnection()
        {
            logger.Debug("COUNT: {0}", COUNT++);

            ackList = new List<BMDevice>();

            //Assign a broadcast address
            this.broadcastAddress = new BMAddress(SettingsManager.BROADCAST_ADDRESS, 9050, 9051);
            // Reads the current static port values without advancing them.
            this.deviceAddress = new BMAddress(DNSUtility.Address, NetInterface.CURRENT_SEND_PORT, NetInterface.CURRENT_RECEIVE_PORT);

            //Initialize the socket and begin listening for events.
            CreateInterface();

            //Start the timers.
            StartPingTimer();
            // The timers start only after both sockets exist, because their callbacks send through
            // broadcastInterface and deviceSocket.
            StartAckTimer();
        }

        public void clearEvents()
        {
            
            // RemoveAll with the list as both source and value removes its whole invocation list,
            // leaving the event null.
            DeviceStateChange = (DeviceConnectionStateEvent)Delegate.RemoveAll(DeviceStateChange, DeviceStateChange);
        }


        /*
         * Binds localhost to the correct network interface port to receive any messages broadcast/sent directly
         * to this machine. This also binds the interface to send packets and allow for the possibility of 
         * waiting for ACKs.
        */
        protected override void CreateInterface()
        {
            //Create the interface that allows for the broadcast over the local network.
            broadcastInterface = new BroadcastInterface(new BMAddress(IPAddress.Any, 9051, 9050));
            // From here on, the pings the interface accepts reach this object's ProcessPacket.
            broadcastInterface.Connection = this;

            deviceSocket = new ReliableSocket();
            // One socket, bound to deviceAddress, is shared by every device this connection talks
            // to directly.
            deviceSocket.BindSocket(deviceAddress);
        }

        #region ISocketListener
        public virtual void SocketFailed(BMSocketException e)
        {

        }
        #endregion

        #region Packet Timer Method
        //Starts the Timer sending PING packets to every device it has discovered over the local network.
        private void StartPingTimer()
        {
            // The first tick comes after one full PING_TIMER_FREQ period, and ticks then repeat at
            // that period.
            pingListTimer = new Timer(new TimerCallback(SendPings), null, SettingsManager.PING_TIMER_FREQ, SettingsManager.PING_TIMER_FREQ);
        }

        /// <summary>
        /// Broadcasts one PING per device on the ping list, addressed with that device's type, id
        /// and name and carrying the UID and deviceAddress. Holding the pingList lock stops
        /// ConnectDevice from adding a device during the loop.
        /// </summary>
        public void SendPings(Object stateinfo)
        {
            Packet packetOut;

            lock (pingList)
            {
                foreach (BMDevice device in pingList)
                {
                    packetOut = new Packet();
                    packetOut.PacketType = PacketType.PING;
                    packetOut.DeviceType = device.GetDeviceType();
                    packetOut.Channel = 0;
                    packetOut.DeviceId = device.GetDeviceId();
                    packetOut.DeviceName = device.GetDeviceName();
                    packetOut.Message = new PingMessage(SettingsManager.UID, deviceAddress);

                    broadcastInterface.SendTo(packetOut, broadcastAddress);
                }
            }
        }

        //Starts the Timer sending ACK packets to every device on the ack list.
        private void StartAckTimer()
        {
            // The first tick comes after 500 ms, and ticks repeat every 500 ms.
            ackListTimer = new Timer(new TimerCallback(SendAcks), null, 500, 500);
        }

        /// <summary>
        /// For each pinged device, builds one ACK header from it, then sends it to every ack-list
        /// device with an AckPacket naming that device. With 2 pinged and 3 ack devices, 6 sends go
        /// out per tick; an empty ping list sends none. Locks are taken pingList first, then
        /// ackList.
        /// </summary>
        private void SendAcks(Object stateInfo)
        {
            Packet packetOut;
            lock (pingList)
            {
                foreach (BMDevice device in pingList)
                {
                    lock (ackList)
                    {
                        packetOut = new Packet();
                        packetOut.PacketType = PacketType.ACK;
                        packetOut.DeviceType = device.GetDeviceType();
                        packetOut.Channel = 0;
                        packetOut.DeviceId = device.GetDeviceId();
                        packetOut.DeviceName = device.GetDeviceName();
                        foreach (BMDevice ackDevice in ackList)
                        {
                            packetOut.Message = new AckPacket(ackDevice, deviceAddress);
                            deviceSocket.Send(packetOut, ackDevice.GetAddress());
                        }
                    }
                }
            }
        }
        #endregion

        #region ISocketListener
        //Handle incoming messages from the interface

        public override void SendPacket(Packet packet, BMAddress address)
        {
            // Unlike pings and echoes, direct packets go over the reliable deviceSocket, not the
            // broadcast interface.
            deviceSocket.Send(packet, address);
        }

        public override void ProcessPacket(Packet packet)
        {
            // Packet types other than DATA, PING and ACK, ECHO included, are ignored.
            switch (packet.PacketType)
            {
                case PacketType.DATA:
                    DataReceived(packet);
                    break;
                case PacketType.PING:
                    PingReceived(packet);
                    break;
                case PacketType.ACK:
                    AckReceived(packet);
                    break;
            }
        }

        /// <summary>
        /// The first DATA packet from a device takes it off the ack list, which ends the ACK
        /// resends to it. Packets for devices not in the store are logged and dropped.
        /// </summary>
        private void DataReceived(Packet packet)
        {
            BMDevice device = deviceStore.GetDevice(packet.DeviceType, packet.DeviceId);

            if(device != null) {

                lock (ackList)
                if (ackList.Contains(device)) {

                    logger.Debug("Receiving data from {0} - removing from ack list");
                    ackList.Remove(device);

                }

                device.ProcessPacket(packet);

            } else {

                logger.Error("There's no device for type:{0} id:{1}", packet.DeviceType, packet.DeviceId);

            }
        }

 
        //Respond to PING
        public virtual void PingReceived(Packet packet)
        {
            string deviceId = packet.DeviceId;
            DeviceType deviceType = packet.DeviceType;
            BMDevice device = null;

            // Discovery hears the same broadcast pings and adds to the same store: one adds the device, under the store.
            lock (deviceStore)
            if (!deviceStore.ContainsDevice(deviceId)) //New Device on network.
            {
                // The factory is picked by device type. Channels are built from the address inside
                // the ping, so the message must be a PingMessage or the cast throws.
                device = DeviceFactory.GetFactory(deviceType).NewDevice(packet.DeviceName, deviceId);
                device.SetConnection(this);
                device.CreateChannels(((PingMessage)packet.Message).deviceAddress);
                deviceStore.AddDevice(device);

                // A newly heard device starts AVAILABLE, and the event reports NOT_CONNECTED as
                // its old state.
                device.UpdateConnectionState(ConnectionState.AVAILABLE);
                if (DeviceStateChange != null)
                {
                    DeviceStateChange(this, device, ConnectionState.NOT_CONNECTED, ConnectionState.AVAILABLE);
                }
            }
            else
            {
                device = deviceStore.GetDevice(deviceType, deviceId);
                // Added by discovery: new to this connection, which announces it too.
                if (device.GetConnection() == null)
                {
                    device.SetConnection(this);
                    if (DeviceStateChange != null)
                    {
                        DeviceStateChange(this, device, ConnectionState.NOT_CONNECTED, ConnectionState.AVAILABLE);
                    }
                }
            }

            // Both branches reach here with a device set. Its alive time comes from the packet's
            // receive time, which CheckAlive later compares to now.
            device.SetAlive(packet.Received);
            
            
            // The received packet itself becomes the reply: only its type changes to ECHO, and its
            // device fields and message go back out to the broadcast address.
            packet.PacketType = PacketType.ECHO;
			
            broadcastInterface.SendTo(packet, broadcastAddress);
        }

        /// <summary>
        /// Only an ACK matching a device on the ack list by type and id counts. It marks the device
        /// CONNECTED and raises the event once; later ACKs for an already connected device change
        /// nothing.
        /// </summary>
        public void AckReceived(Packet packet) 
        {
            bool found = false;

            lock (ackList)
            foreach (BMDevice device in ackList)
            {
                if (device.GetDeviceType() == packet.DeviceType && device.GetDeviceId() == packet.DeviceId)
                {
                    found = true;
                }
            }

            if (found)
            {
                // The store lookup happens after the ackList lock is released, so the device may
                // have left the list meanwhile.
                BMDevice device = deviceStore.GetDevice(packet.DeviceType, packet.DeviceId);
                if (device != null && device.GetConnectionState() != ConnectionState.CONNECTED)
                {
                    device.UpdateConnectionState(ConnectionState.CONNECTED);
                    if (DeviceStateChange != null)
                    {
                        DeviceStateChange(this, device, ConnectionState.AVAILABLE, ConnectionState.CONNECTED);
                    }
                }
            }

        }
        #endregion

        #region BMConnectionInterface
        //Handle device requests from the manager
        public override void ConnectDevice(BMDevice device)
        {
            // A NOT_CONNECTED device becomes AVAILABLE and starts being pinged. An AVAILABLE
            // device gets the shared socket, joins the ack list and is connected. Any other state
            // only gets SetConnection.
            logger.Debug("Connecting device {0} {1}", device.GetDeviceId(), device.GetConnectionState() == ConnectionState.AVAILABLE);
            device.SetConnection(this);

            switch (device.GetConnectionState())
            {
                case ConnectionState.NOT_CONNECTED:
                    logger.Debug("NOT_CONNECTED");
                    device.UpdateConnectionState(ConnectionState.AVAILABLE);

                    lock (pingList) pingList.Add(device);

                    break;

                case ConnectionState.AVAILABLE:
                    logger.Debug("Attempting to connect to an available device {0}", device.GetAddress().ReliableEndPoint);

                    device.SetSocket(deviceSocket);
                    lock (ackList) ackList.Add(device);
                    deviceSocket.AddListener(this);
                    // The connect result comes back through SocketConnected, since this object was
                    // just added as the socket's listener.
                    deviceSocket.ConnectSocket( device.GetAddress() );
                    
                    break;
            }
            
        }

        /// <summary>
        /// A successful connect marks the socket's device CONNECTED and raises AVAILABLE to
        /// CONNECTED. A failed connect, or a socket with no device in the store, does nothing.
        /// </summary>
        public void SocketConnected(BMSocket socket, bool connected) 
        {
            logger.Debug("Socket Connection: {0} == {1}", socket, connected);

            if (connected)
            {
                BMDevice device = deviceStore.GetDeviceBySocket(socket);
                logger.Debug("Device for socket {0}", device);
                if (device != null)
                {
                    device.UpdateConnectionState(ConnectionState.CONNECTED);

                    if (DeviceStateChange != null)
                    {
                        DeviceStateChange(this, device, ConnectionState.AVAILABLE, ConnectionState.CONNECTED);
                    }
                }
            }
        }

        public override void DisconnectDevice(BMDevice device)
        {
        }
        #endregion

        /// <summary>
        /// The event reports CONNECTED to DISCONNECTED whatever the device's actual state. It is
        /// raised before base.KillDevice removes and disposes the device, so handlers still see the
        /// device in the store.
        /// </summary>
        public override void KillDevice(BMDevice device)
        {
            lock (ackList)
            if (ackList.Contains(device))
            {
                ackList.Remove(device);
            }
            if (DeviceStateChange != null)
            {
                DeviceStateChange(this, device, ConnectionState.CONNECTED, ConnectionState.DISCONNECTED);
            }

            base.KillDevice(device);
        }

        /// <summary>
        /// The base call stops the alive timer first. Then both sockets and both list timers are
        /// released, and both lists are emptied and set to null.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            instance = null;
            if (broadcastInterface != null)
            {
                broadcastInterface.Dispose();
            }
            if (deviceSocket != null)
            {
                deviceSocket.Dispose();
            }

            if (pingListTimer != null)
            {
                pingListTimer.Dispose();
            }
            if (ackListTimer != null)
            {
                ackListTimer.Dispose();
            }

            if (pingList != null)
            {
                pingList.Clear();
                pingList = null;
            }
            if (ackList != null)
            {
                ackList.Clear();
                ackList = null;
            }
        }

    }
}
