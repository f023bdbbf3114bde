using System.Net.Sockets;
using System.Net;
using ObtaNo;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
using ObtaNo.Devices;
namespace ObtaNo.Discovery
{
	public class UDPDiscoveryService: AbstractDiscoveryService, ISocketListener
	{
		static ILogger log = LoggerFactory.GetLogger("UDPDiscoveryService");
		/// <summary>
		/// Overrides the base DeviceAdded event, so subscribers through an IDiscoveryService
		/// reference receive it too.
		/// </summary>
		public override event DeviceAddedEvent DeviceAdded;
		BMBroadcastSocket broadcastSocket;
		
		protected int unreliablePort;
		protected int reliablePort;
		
		public UDPDiscoveryService(int unreliablePort,int reliablePort):base()
		{
			this.unreliablePort=unreliablePort;
			this.reliablePort=reliablePort;
		}

		public void ProcessPacket(Packet packet){
			BMDevice device=DeviceStore.GetInstance().GetDevice(packet.DeviceType,packet.DeviceId);
			// Packets from a device already marked DISCONNECTED are dropped, including its pings.
			if (device!=null && device.GetConnectionState()==ConnectionState.DISCONNECTED)
				return;
			switch(packet.PacketType)
			{
				//PING packets are received by the discovery module
				case PacketType.PING:
					PingReceived(packet);
					break;
			}
		}
		
		protected void PingReceived(Packet packet)
		{

			//see if we have a device by that name already, if we don't then we add a new device
			//and setup the device handshake process
			PingMessage pingMessage=(PingMessage)packet.Message;
			// Pings carrying a different UID are ignored, so only devices configured with the same
			// UID are registered.
			if (pingMessage.UID!=SettingsManager.UID){
				return;	
			}
			IDeviceStore deviceStore=DeviceStore.GetInstance();
			
			string deviceId=packet.DeviceId;
			
			BMDevice d=null;
			// Lookup is by id only, across all device types.
			// The connection hears the same broadcast pings and adds to the same store: one adds the device, under the store.
			lock(deviceStore)
			if(!deviceStore.ContainsDevice(deviceId))
			{
				DeviceType deviceType=packet.DeviceType;
				d=DeviceFactory.GetFactory(deviceType).NewDevice(packet.DeviceName,deviceId);
				// Channels must exist before AddDevice so other threads never find a device in the
				// store without channels.
				d.CreateChannels(pingMessage.deviceAddress);
				deviceStore.AddDevice(d);
				UnityEngine.Debug.Log("adding the device: "+d.GetDeviceId());
				
				//update the device information
				d.UpdateConnectionState(ConnectionState.AVAILABLE);
				// Alive is set before DeviceAdded fires so the first CheckAlive pass sees a fresh
				// time.
				d.SetAlive(packet.Received);
				
				if(DeviceAdded!=null)
				{
					DeviceAdded(d);
				}
				
			}else{
				d=deviceStore.GetDevice(deviceId);
			}
			
			//if we're not connected, then update the alive time of the device
			if(d.GetConnectionState()!=ConnectionState.CONNECTED)
				d.SetAlive(packet.Received);
		}
		
		public void SocketConnected(BMSocket socket, bool connected){
			//i should never get this as this is set the false always
			//but if I do, I don't really care
		}
		
		public void SocketFailed(BMSocketException e){
			
		}
		
		/// <summary>
		/// Overrides the base DiscoveryComplete event, in the same way as DeviceAdded.
		/// </summary>
		public override event DiscoveryCompleteEvent DiscoveryComplete;
		public override void StartDiscovery ()
		{
			// Already running (the game starts it on each menu load): a second socket would leave the first open.
			if(broadcastSocket!=null) return;
			broadcastSocket=new BMBroadcastSocket();
			broadcastSocket.AddListener(this);
			// Binds on all interfaces using both configured ports.
			broadcastSocket.BindSocket(new BMAddress(System.Net.IPAddress.Any,unreliablePort,reliablePort));
			broadcastSocket.BeginWaitingForData();
			base.StartDiscovery ();
		}
		
		public override void StopDiscovery ()
		{
			if(broadcastSocket!=null)
				broadcastSocket.Dispose();
			// Cleared so that StopDiscovery can be called again, or StartDiscovery can open a new
			// socket.
			broadcastSocket=null;
			base.StopDiscovery ();
		}
	}
}
