/*
 * UDP socket that can also join a multicast group. Datagrams arrive either through a chain of
 * BeginReceiveFrom calls, each completion starting the next until closing is set, or through the
 * polling loop in WaitForData. Both paths parse the shared receive buffer and queue the packet.
 * Sends go to the destination's unreliable endpoint, or to the connected group after
 * ConnectMulticast and ConnectSocket. Bind and send errors are reported to the first
 * UDPNetConnection listener.
 */
using System.Net.Sockets;
using System.Net;
using System.Threading;
using ObtaNo.Util.Logging;
using System;
namespace ObtaNo.IO
{
	/// <summary>
	/// This socket represents an UNRELIABLE connection using UDP
	/// </summary>
	/// 
	public class UnreliableSocket : AbstractSocket
	{
		private static ILogger log = LoggerFactory.GetLogger("UnreliableSocket");
		
		Thread thread;
		
		IPEndPoint ep;
		/// <summary>
		/// Each receive fills this with the sender's endpoint. It is set in BindSocket, so
		/// BindSocket must run before BeginWaitingForData, which passes it by ref.
		/// </summary>
		EndPoint epSender;
		protected BMAddress groupAddress;
		
		private static int UNRELIABLE_SOCKET_COUNT = 0;
		
		protected bool isMulticast = false;

		public UnreliableSocket()
			: base(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
		{
		}
		
		public UnreliableSocket(System.Net.Sockets.AddressFamily family, System.Net.Sockets.SocketType socketType, System.Net.Sockets.ProtocolType protocolType)
			: base(family, socketType, protocolType){
		}
		public override void Dispose()
		{
			closing = true;
		

			if (thread != null && thread.IsAlive)
			{
				thread.Join(1);
			}

			log.Debug("Unreliable Thread WAS Terminated CLEANLY");

			UnityEngine.Debug.Log("Thread terminated");
			
			base.Dispose();
		}

		public override void BeginWaitingForData()
		{
			base.BeginWaitingForData();
			
			BeginReceiveFrom(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, ref epSender, ReceiveData, epSender);
		}

		private void ReceiveData(IAsyncResult iar)
		{
			//Get the received message.
			int recv = 0;
			try
			{
				recv = EndReceiveFrom(iar, ref epSender);
			}
			catch (SocketException e)
			{
				UnityEngine.Debug.LogError("Unreliable socket FAILURE: "+ e);
				// A failed receive is not fatal: the chain restarts unless the socket is closing,
				// or else no further datagrams would be read.
				if (!closing)
					BeginReceiveFrom(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, ref epSender, ReceiveData, epSender);
				return;

			} catch(System.Security.SecurityException)
			{
				if (!closing)
					BeginReceiveFrom(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, ref epSender, ReceiveData, epSender);
				return;
			}
			if (recv > 0)
			{
				try{
					OnPacketReceived(GetPacketFromBuffer());
				}catch(Exception){
					log.Error("FAILED TO GET PACKET FROM BUFFER");
				}
			}
			else
			{
				// A zero-byte completion marks the socket disconnected, but the chain still
				// continues below.
				connected = false;
				UnityEngine.Debug.Log("RECEIVED 0 BYTES ON SOCKET: "+base.SocketType+" "+this);

			}
			
			//Start another receive
			if (!closing)
				BeginReceiveFrom(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, ref epSender, ReceiveData, epSender);
		}

		/// <summary>
		/// Replaces AbstractSocket.Init rather than extending it: only address reuse and the queue
		/// threads are set up, without the send timeout and linger settings.
		/// </summary>
		protected override void Init()
		{
			base.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);

			StartQueueReaders();
		}

		protected void ThrowSocketError(string msg, SocketException se){
			lock(listeners.SyncRoot){
				foreach (ISocketListener listener in listeners)
				{
					
					// Only the first UDPNetConnection listener is told; the method returns after
					// it.
					if (listener is UDPNetConnection)
					{
						listener.SocketFailed(new BMSocketException(BMSocketException.SOCKET_FAILED, msg, se));
						return;
					}
				}
			}
		}
		
		public override void BindSocket(BMAddress address)
		{
			try
			{
				// Binds on every local interface and keeps only the port of the given address; an
				// unreliable endpoint on port 7000 binds to any interface, port 7000.
				ep = new IPEndPoint(IPAddress.Any , address.UnreliableEndPoint.Port);
				epSender = ep;
				Bind(ep);   
			} catch (SocketException e)
			{
				log.Error("Problem Binding Socket (" + e.ErrorCode + ") - " + e.Message);
				ThrowSocketError("Problem Binding Socket", e);
			}
		}

		public override void SendOnSocket(Packet packet, BMAddress address)
		{

			try
			{ 
				// A multicast socket is connected to its group, so a plain Send reaches the group
				// and the address argument is ignored.
				if (isMulticast){
					Send(packet.ToStream().Buffer);
				}else{
					this.SendTo(packet.ToStream().Buffer, address.UnreliableEndPoint);
				}
			}
			catch (SocketException e)
			{   
				log.Error("Problem Sending Data " + e.ErrorCode + " -- " + e.Message + " -- " + this);
				ThrowSocketError("Problem Sending Data", e);
			}
			catch (Exception e)
			{
				log.Error("Problem Sending Data " + e.Message);
				
			}			
		}

		public void ConnectMulticast(BMAddress groupAddress){
			
			this.groupAddress = groupAddress;

			this.isMulticast = true;

			// A TTL of 1 keeps multicast datagrams on the local network segment, and AddMembership
			// joins the group on an interface the system picks.
			this.SetSocketOption( 
    				SocketOptionLevel.IP, 
    				SocketOptionName.MulticastTimeToLive, 
    				1 );            
    			this.SetSocketOption( 
    				SocketOptionLevel.IP, 
    				SocketOptionName.AddMembership, 
    				new MulticastOption(groupAddress.address, IPAddress.Any) );

			UnityEngine.Debug.Log ("ConnectMulticast set");
		}
		
		public override void ConnectSocket(BMAddress address)
		{
			// Marks the socket connected, notifying listeners, even without a multicast group;
			// only after ConnectMulticast does it also connect to the group's address and
			// unreliable port.
			SetConnected(true);

			if (isMulticast ){
				this.Connect(new IPEndPoint(groupAddress.address, groupAddress.unreliablePort));				
				UnityEngine.Debug.Log("JOINED MULTICAST : "+groupAddress.address+" "+groupAddress.unreliablePort);
			}
				
			
		}
		
		public override void WaitForData()
		{
			while (! closing)
			{
				// Polls Available and sleeps 1 ms when nothing is waiting, instead of blocking in
				// Receive.
				if (this.Available > 0){
					try
					{
						this.Receive(receiveBuffer);
					}
					catch (SocketException e)
					{
						log.Error("Error receiving from Unreliable Socket ({0}) - {1}", e.ErrorCode, e.Message);

					}
					try{
					
						OnPacketReceived(GetPacketFromBuffer());
					}catch(Exception){
						log.Error("FAILED TO GET PACKET FROM BUFFER");
					}
				}else{
					Thread.Sleep(1);
				}
			}
			
			log.Debug("waiting for data HAS ENDED");
		}
	}
}
