/*
 * TCP socket that frames each packet as exactly RECEIVE_BUFFER_SIZE bytes. ConnectSocket connects
 * synchronously, wraps the socket in a NetworkStream, marks itself connected and starts a thread
 * running WaitForData. That loop reads one full frame at a time and queues the parsed packet for
 * the receive thread. It ends once closing is set, or when a short read or read error clears
 * connected. Sending goes through the inherited UnreliableSocket path.
 */
using System;

using System.Threading;

using System.Net.Sockets;
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
	/// <summary>
	/// This socket represents a reliable connection using tcp
	/// </summary>
	/// 
	public class ReliableSocket : UnreliableSocket
	{
		private static ILogger log = LoggerFactory.GetLogger("ReliableSocket");

		protected NetworkStream stream;

		private Thread thread;

		public ReliableSocket()
			: base(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
		{
			UnityEngine.Debug.Log("CREATED RELIABLE SOCKET");
		}

		public override bool isSharedConnection()
        {
			return false;
		}

		public override bool GetConnected(){
			return this.connected;
		}
		
		protected override void Init()
		{
			// The base Init starts the queue threads.
			base.Init();
			
			// Linger off, as DontLinger sets it on Windows.
			LingerState = new LingerOption(false, 0);
			
		}

		public override void BindSocket(BMAddress address)
		{
			try
			{
				log.Debug("Binding Reliable Socket to {0}", address.ReliableEndPoint);
				Bind(address.ReliableEndPoint);
			}
			catch (SocketException e)
			{
				log.Error("Problem Binding Reliable Socket (" + e.ErrorCode + ") - " + e.Message);
			}
		}

		public override void ConnectSocket(BMAddress address)
		{
			try
			{ 
				Connect(address.ReliableEndPoint);

				UnityEngine.Debug.Log ("reliable: "+address.address+ " "+address.reliablePort);

				// With ownsSocket false, closing the stream does not close the socket.
				stream = new NetworkStream(this, false);

				// SetConnected must come before BeginWaitingForData, because the read loop exits
				// at once while connected is false.
				SetConnected(true);

				BeginWaitingForData();

			}
			catch (SocketException e)
			{
				// On failure connected stays false and no read thread starts.
				UnityEngine.Debug.LogError("Problem Connecting Reliable Socket (" + e.ErrorCode + ") - " + e.Message);
			}
		}

		public override void BeginWaitingForData()
		{
			thread = new Thread(new ThreadStart(WaitForData));
			thread.Start();
		}
		
		protected void AcceptConnection(IAsyncResult result)
		{
			log.Debug("Trying to accept Connection");
			try
			{
				EndConnect(result);
				SetConnected(true);
				
				Thread receiveThread = new Thread(new ThreadStart(WaitForData));
				// As a background thread, it does not keep the process alive on exit.
				receiveThread.IsBackground = true;
				foreach (ISocketListener listener in listeners)
			    {
			        listener.SocketConnected(this, true);
			    }
				receiveThread.Start();
			}
			catch (SocketException e)
			{
				log.Error("Problem accepting socket connection ("+e.ErrorCode+") - " + e.Message);
			}
		}

		

		public override void SendOnSocket(Packet packet, BMAddress address)
		{
			base.SendOnSocket(packet, address);
		}
		
		public override void WaitForData()
		{
			log.Warn("Reliable socket trying to Wait for data");

			int received = 0;
			try
			{

				while (! closing && connected)
				{
					try{
						// Each packet fills a whole buffer: reads until it is full, as a TCP read can
						// return part of a packet; fewer bytes only when the peer has closed.
						received = stream.ReadAtLeast(receiveBuffer, RECEIVE_BUFFER_SIZE, false);
					}catch(Exception e){
						UnityEngine.Debug.LogError("Problem reading from NetworkStream "+e.Message);
						// Assigns the field directly, so listeners are not notified of the
						// disconnect.
						connected = false;
						received = 0;
					}

					// If the peer closes after sending 300 of a frame's 1024 bytes, received is
					// 300 and connected becomes false, ending the loop; the partial frame is
					// discarded.
					if (received == RECEIVE_BUFFER_SIZE)
					{
						Packet packet = GetPacketFromBuffer();
						OnPacketReceived(packet);
					}
					else
					{
						connected = false;
					}

					Thread.Sleep(1);
				}
					log.Debug("Killing Reliable Read Thread");
				
			}
			catch (SocketException e)
			{
				log.Error("Problem reading from NetworkStream (" + e.ErrorCode + ") - " + e.Message);
				connected = false;
			}
			finally
			{
				connected = false;
				UnityEngine.Debug.Log("Closed reliable thread successfully");
			}
		}
	}
	
}
