using System;
using System.Collections.Generic;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
namespace ObtaNo.Devices
{
	public class AbstractDevice:BMDevice, BMExternalisable, ISocketListener
	{
		static protected int MESSAGE_CHANNEL=3;
		protected DeviceType deviceType;
		protected string deviceName;
		protected string deviceId;
		protected ILogger logger=LoggerFactory.GetLogger("AbstractDevice");
		protected INetConnection connection;
		protected BMAddress address;
		protected BMSocket socket;
		protected ConnectionState connectionState=ConnectionState.NOT_CONNECTED;
		private Dictionary<int,NetChannel> netChannels=new Dictionary<int, NetChannel>();
		/// <summary>
		/// Alive and connection time start at construction, so a new device gets a full timeout
		/// window.
		/// </summary>
		protected DateTime alive=DateTime.Now;
		protected MessageChannel messageChannel;
		
		/// <summary>
		/// Has to be true, to see if we need to continue with setting our ConnectionState to CONNECTED
		/// when we first connect to a device, if false, we begin the connection process again
		/// </summary>
		protected bool channelsCreated=false;
		
		/// <summary>
		/// True if we're still using a device, false if we're no longer
		/// </summary>
		protected bool active=true;
		
		//used for linking events
		protected bool isVisible=true;
		
		protected DateTime connectionTime=DateTime.Now;
		
		public AbstractDevice()
		{
			isVisible=true;
		}
		
		public AbstractDevice(string deviceName,string deviceId)
		{
			this.deviceName=deviceName;
			this.deviceId=deviceId;
		}
		
		/*
		*Creates all the channels that will be used
		*This should be used only when the client has connected to the server
		*@param addr the address of the client
		*/
		public virtual void CreateChannels(BMAddress address){
			this.address=address;
			CreateMessageChannel(address);
		}
		
		#region Public Properties
		/// <summary>
		/// Returns the NetChannel associated with the given channel id.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public NetChannel GetChannel(int id){
			if(netChannels.ContainsKey(id))
			{
				return netChannels[id];
			}
			return null;
		}
		
		/// <summary>
		/// Returns the default message handler for the device, can be cast to MessageConnection
		/// to send custom message commands
		/// </summary>
		/// <value>
		/// The message handler.
		/// </value>
		public MessageChannel MessageHandler{
			get{return messageChannel;}
		}
		
		/// <summary>
		/// Creates a special message channel
		/// </summary>
		/// <returns>
		/// The message channel.
		/// </returns>
		/// <param name='remoteAddress'>
		/// Remote address.
		/// </param>
		protected void CreateMessageChannel(BMAddress remoteAddress){
			messageChannel=new MessageChannel(MESSAGE_CHANNEL);
			AddChannel(messageChannel);
		}
		
		#endregion
		
		public void AddChannel(NetChannel channel){
			channel.Device=this;
			// A second channel with the same id replaces the first one without an error.
			netChannels[channel.Channel]=channel;
		}
		
		
		#region NetChannel Connection
		
		/// <summary>
		/// Writes the device info.
		/// </summary>
		/// <param name='packet'>
		/// Packet.
		/// </param>
		protected void WriteDeviceInfo(Packet packet){
			// Fills in the identity fields only when DeviceId is empty; a packet that already has
			// an id keeps its sender fields.
			if (packet.DeviceId=="")
			{
				packet.DeviceName=deviceName;
				packet.DeviceType=deviceType;
				packet.DeviceId=deviceId;
				// DateTime.Millisecond is only the 0-999 part of the current second, not a full
				// timestamp.
				packet.TimeStamp=DateTime.Now.Millisecond;
			}
		}
		
		public void Send(Packet packet){
			WriteDeviceInfo(packet);
			// Throws if SetConnection has not been called, because connection is still null.
			connection.SendPacketToAllDevices(packet);
		}
		
		public void SendToAddress(Packet packet, BMAddress address){
			WriteDeviceInfo(packet);
			GetSocket().Send(packet,address);
		}
		
		public void ProcessPacket(Packet packet){
			switch(packet.PacketType)
			{
				// ACK packets are consumed here and never reach a channel.
				case PacketType.ACK:
					break;
				default:
					NetChannel nchannel;
					// Packets for channel ids that were never added are dropped silently.
					if(netChannels.TryGetValue(packet.Channel, out nchannel)){
						nchannel.ReadRawPacket(packet,this);
					}
					break;
			}
		}
		
		public void SocketConnected(BMSocket socket, bool connected){
			OnSocketConnected(socket, connected);
		}
		
		public DateTime GetConnectionTime(){
			return connectionTime;
		}
		
		public void SetConnectionTime(DateTime conTime){
			connectionTime=conTime;
		}
		
		public INetConnection GetConnection(){
			return connection;
		}
		
		public void SetConnection(INetConnection connection){
			this.connection=connection;
			foreach(NetChannel channel in netChannels.Values)
			{
				channel.Connection=connection;
			}
		}
		
		//The main entry point for our pollingthread to communicate all relevant socket information
		/// <summary>
		/// Called when the socket has been connected, this allows the TouchConnect class to find out when
		/// the touch connection connectects and update its state
		/// </summary>
		public virtual void OnSocketConnected(BMSocket socket , bool connected){
			// Until channelsCreated is true the state stays CONNECTING whatever the socket
			// reports.
			if(!channelsCreated)
			{
				UpdateConnectionState(ConnectionState.CONNECTING);
			}else
			{
				if(socket.GetConnected()){
					UpdateConnectionState(ConnectionState.CONNECTED);
				}
				else{
					UpdateConnectionState(ConnectionState.CONNECTING);
				}
			}
		}
		
		public string ConnectionStatus(){
			string msg=deviceName+" "+GetConnectionState()+"\n";
			foreach(NetChannel channel in netChannels.Values)
			{
				msg+=channel.ConnectionState+" "+channel.GetType()+"\n";
			}
			msg+="--------------------";
			return msg;
		}
		
		public void Dispose(){
			UnityEngine.Debug.Log("Disposing the device "+ToString());
			logger.Debug("!!!!!!!!!!!DISPOSING OF A DEVICE!!!!!!!!!!!!! "+this);
			// The state is set first so that the channels see DISCONNECTED before they are
			// disposed.
			UpdateConnectionState(ConnectionState.DISCONNECTED);
				
			foreach(NetChannel channel in netChannels.Values)
			{
				channel.Dispose();
			}
			UnityEngine.Debug.Log("Disposed the device channels "+ToString());
			
			// A shared socket is left open because other devices still use it.
			if(socket!=null && !socket.isSharedConnection())
				socket.Dispose();
			
			socket=null;
			UnityEngine.Debug.Log("Device Disposed");
		}
		
		public void UpdateConnectionState(ConnectionState state){
			// Setting the same state again is a no-op, so connectionTime only resets on an actual
			// change to CONNECTED.
			if (state!=connectionState)
			{
				connectionState=state;
				foreach(NetChannel channel in netChannels.Values)
				{
					channel.connectionState=state;
				}
				if (state==ConnectionState.CONNECTED)
					SetConnectionTime(DateTime.Now);
			}
		}
		
		public ConnectionState GetConnectionState(){
			return connectionState;
		}
		
		/// <summary>
		/// Sets the alive.
		/// We only want to update our Alive status if our current Alive date is less than that of the 
		/// we're trying to assign, so we don't assign an old date by accident (well, we could just
		/// assign now, but it made me feel better this way)
		/// </summary>
		/// <param name='alive'>
		/// Alive.
		/// </param>
		public void SetAlive(DateTime alive){
			// Only moves forward, e.g. alive 10:00:05 stays when 10:00:03 is passed in.
			if(this.alive.Ticks<alive.Ticks)
				this.alive=alive;
		}
		
		public DateTime GetAlive(){
			return alive;
		}
		
		public DeviceType GetDeviceType(){
			return deviceType;
		}
		
		public string GetDeviceId(){
			return deviceId;
		}
		
		public string GetDeviceName(){
			return deviceName;
		}
		
		/// <summary>
		/// If false, the KillTimer will discard all packets from this device
		/// </summary>
		/// <returns>
		/// The active.
		/// </returns>
		public bool GetActive(){
			return active;
		}
		
		/// <summary>
		/// Sets whether ot not to ignore packets (or themaybe we should ignore packets
		/// on the device level, since we still want to hear pings, but not messages,
		/// can do it on the channel level for now
		/// </summary>
		/// <param name='active'>
		/// Active.
		/// </param>
		public void SetActive(bool active){
			this.active=active;
		}
		
		public BMAddress GetAddress(){
			return address;
		}
		
		public BMSocket GetSocket(){
			return socket;
		}
		
		public void SetSocket(BMSocket socket){
			this.socket=socket;
		}
		#endregion
		#region IExternalize
		public void ReadExternal(BMStream stream){
			// Field order must match WriteExternal exactly: type as an int, then id, then name.
			deviceType=(DeviceType)stream.ReadInt();
			deviceId=stream.ReadUTF();
			deviceName=stream.ReadUTF();
		}
		
		public void WriteExternal(BMStream stream){
			stream.WriteInt((int)deviceType);
			stream.WriteUTF(deviceId);
			stream.WriteUTF(deviceName);
		}
		#endregion
		
		public virtual void SocketFailed(BMSocketException e){
		}
		
		#region Getters and Setters
		
		public void SetVisible(bool visible){
			isVisible=visible;
		}
		
		public bool GetVisible(){
			return isVisible;
		}

		#endregion
	}
}
