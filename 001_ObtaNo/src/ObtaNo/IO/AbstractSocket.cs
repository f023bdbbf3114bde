/*
 * Base for the UDP and TCP sockets: Send queues outgoing packets for a send thread, and received
 * bytes are parsed into packets, queued, and handed to every registered listener by a receive
 * thread. Init starts both threads from the constructor. Each thread polls its queue at intervals
 * set in SettingsManager until Dispose sets the volatile closing flag. Subclasses supply binding,
 * connecting, the actual send and the read loop. Listeners also hear of connection changes and
 * parse failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;


using System.Threading;
using ObtaNo.Util.Logging;
namespace ObtaNo.IO
{
	/// <summary>
	/// Pairs a packet with its destination so the send queue can hold both until the send thread
	/// writes them.
	/// </summary>
	public class AddressedPacket
	{
		public Packet Packet;
		public BMAddress Address;
		
		public AddressedPacket(Packet packet, BMAddress address)
		{
			this.Packet = packet;
			this.Address = address;
		}

	}

	public abstract class AbstractSocket : Socket, BMSocket
	{
		public static ILogger log = LoggerFactory.GetLogger("AbstractSocket");

		public const int readTimeout = 10000;
		/// <summary>
		/// Every packet is read into and parsed from a buffer of this many bytes; ReliableSocket
		/// reads exactly this many per packet.
		/// </summary>
		public static int RECEIVE_BUFFER_SIZE = 1024;
		// Buffer size for reading or writing

		protected Timer receiveQueueReader;
		protected Timer sendQueueReader;

		public abstract void WaitForData();
		public abstract void BindSocket(BMAddress address);
		public abstract void ConnectSocket(BMAddress address);
		public abstract void SendOnSocket(Packet packet, BMAddress address);

		protected ArrayList listeners = new ArrayList();
		protected byte[] receiveBuffer = new byte[RECEIVE_BUFFER_SIZE];
		protected bool connected = false;
		/// <summary>
		/// Dispose sets this while the queue threads and read loops read it on other threads, hence
		/// volatile; once true, each loop ends after its current pass.
		/// </summary>
		protected volatile bool closing = false;
		
		protected Queue<Packet> receiveQueue = new Queue<Packet>();
		protected Queue<AddressedPacket> sendQueue = new Queue<AddressedPacket>();

		public AbstractSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
			: base(addressFamily, socketType, protocolType)
		{
			receiveBuffer = new byte[RECEIVE_BUFFER_SIZE];
			base.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);	

			// Init is virtual and runs here, during construction; field initializers have already
			// run, so the queues exist before the threads that read them start.
			Init();
		}

		public virtual void BeginWaitingForData()
		{
		}

		public virtual bool isSharedConnection()
		{
			return true;
		}


		public void AddListener(ISocketListener listener)
		{
			lock (listeners.SyncRoot)
			{
				listeners.Add(listener);
			}
		}

		public void RemoveListener(ISocketListener listener)
		{
			if (listeners != null)
			{
				lock (listeners.SyncRoot)
				{
					if (listeners.Contains(listener))
					{
						listeners.Remove(listener);
					}
				}
			}
		}

		protected virtual void Init()
		{			
			# region Sets the SendTimeout
			// SendTimeout is in milliseconds, so a blocking send gives up after 5 ms.
			base.SetSocketOption(SocketOptionLevel.Socket,
								SocketOptionName.SendTimeout, 5);			
			#endregion

			// With linger disabled, Close returns at once and any unsent data is handled in the
			// background.
			LingerOption lingerOption = new LingerOption(false, 0);
			base.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, lingerOption);

			StartQueueReaders();
		}
		
		protected virtual void StartQueueReaders(){
			Thread sendThread = new Thread(new ThreadStart(processSendQueue));

			sendThread.Start ();
			
			
			Thread receiveThread = new Thread(new ThreadStart(processReceiveQueue));

			receiveThread.Start ();
			
			return;
		}
		
		protected virtual void processSendQueue(){
			while (!closing)
			{
				ReadSendQueue(null);
				Thread.Sleep(SettingsManager.READ_SEND_QUEUE_RATE);
			} 
			
			UnityEngine.Debug.Log ("exiting process send thread");
		}
		
		protected virtual void processReceiveQueue(){
			while (!closing)
			{
				ReadReceiveQueue(null);
				Thread.Sleep(SettingsManager.READ_RECEIVE_QUEUE_RATE);
			}
			
			UnityEngine.Debug.Log ("Exiting process reveice thread");
		}
		

		protected virtual void OnDataSent(IAsyncResult result)
		{
		}
		
		public void Send(Packet packet, BMAddress address)
		{
			// Callers on any thread can enqueue while the send thread drains the queue; packets go
			// out in the order they were queued.
			lock (sendQueue)
			{
				if (sendQueue != null)
					sendQueue.Enqueue(new AddressedPacket(packet, address));
			}
		}

		protected virtual void ReadSendQueue(object data)
		{
			// The lock is held across every SendOnSocket call, so Send calls from other threads
			// wait until the whole batch is written.
			lock (sendQueue)
			{
				if (sendQueue.Count > 0)
				{
					AddressedPacket item = null;

					while(sendQueue.Count > 0 ){
						item = sendQueue.Dequeue();
						if (item != null){
							SendOnSocket(item.Packet, item.Address);
						}
					}
				}
			}
		}
		
		protected virtual void PacketReceived(Packet packet)
		{
			lock(listeners.SyncRoot){
				foreach (ISocketListener listener in listeners)
				{
					listener.ProcessPacket(packet);
				}
			}
		}

		public virtual void Dispose()
		{
			// Setting closing first lets the queue threads and receive loops stop. Packets not yet
			// sent or delivered are dropped by the Clear calls. The socket is shut down only if
			// Socket.Connected reports a connection, and it is closed in either case.
			closing = true;
			
			if (listeners != null)
			{
				// Under the lock the packet and connect paths hold, so a packet being handed out is not cut short;
				// the list stays, empty, so a late packet or connect event finds no listener.
				lock (listeners.SyncRoot)
				{
					listeners.Clear();
				}
			}
			if (receiveQueueReader != null)
			{
				receiveQueueReader.Dispose();
			}
			receiveQueue.Clear();
			if (sendQueueReader != null)
			{
				sendQueueReader.Dispose();
			}
			sendQueue.Clear();
			
			if (this.Connected)
			{
				try
				{
					this.Shutdown(SocketShutdown.Both);
				} catch (SocketException e)
				{
					UnityEngine.Debug.LogError("Exception shutting down socket: "+this+" "+ e.Message);
				}
			}
			else
			{
				UnityEngine.Debug.Log("Not calling Shutdown() - Socket was not connected");
			}
			this.Close();
		}

		// This is a safe means of reading items from the packet buffer
		protected virtual Packet GetPacketFromBuffer()
		{
			DateTime receivedTime = DateTime.Now;
			
			// A copy is parsed so the read loop can reuse receiveBuffer for the next datagram or
			// frame without changing the bytes being decoded.
			byte[] copy = new byte[RECEIVE_BUFFER_SIZE];
			Array.Copy(receiveBuffer, copy, receiveBuffer.Length);
			try
			{
				BMStream inStream = new BMStream(copy);
				Packet receivedPacket = (Packet)inStream.ReadObject();
				receivedPacket.Received = receivedTime;
				return receivedPacket;
			}
			catch (BMStreamException e)
			{
				// A stream format error is reported to every listener as SOCKET_PARSE_ERROR;
				// either failure returns null, which OnPacketReceived drops.
				log.Error("Failed stream");
				lock(listeners.SyncRoot){
					foreach (ISocketListener listener in listeners)
				    {
						listener.SocketFailed(new BMSocketException(BMSocketException.SOCKET_PARSE_ERROR, e.Message, null));
				    }
				}

				return null;
			}
			catch (Exception e)
			{
				log.Error("Problem reading packet from stream \n{0}", e.Message);
				return null;
			}
		}

		protected virtual void OnPacketReceived(Packet packet)
		{
			lock (receiveQueue)
			{
				if (receiveQueue != null && packet != null)
				{
					receiveQueue.Enqueue(packet);
				}
			}
		}

		// This will send any incomming packets to the correct listeners.
		protected virtual void ReadReceiveQueue(object data)
		{
			// All queued packets are drained in one pass under the queue lock, so OnPacketReceived
			// callers wait while listeners handle the batch.
			lock (receiveQueue)
			{
				if (receiveQueue.Count > 0)
				{
					Packet item = null;
					while (receiveQueue.Count > 0)
					{
						item = receiveQueue.Dequeue();
						if (item != null )
						{
							PacketReceived(item);
						}
					}
				}
			}
		}

		public virtual bool GetConnected()
		{
			return connected;
		}

		/// <summary>
		/// Changes the flag and notifies listeners together; code that assigns connected directly
		/// notifies no one.
		/// </summary>
		protected void SetConnected(bool connected)
		{
			this.connected = connected;
			SocketConnected(this.connected);
		}

		protected virtual void SocketConnected(bool connected)
		{
			lock(listeners.SyncRoot){
				foreach (ISocketListener listener in listeners)
				{
					listener.SocketConnected(this, connected);log.Debug("socket is connected: "+connected+ " "+this);
				}
			}
		}
	}

}
