/*
 * Combines one UDP socket and one TCP socket behind a single socket interface, keyed by
 * ConnectionReliability. It listens to both inner sockets and forwards every received packet to
 * its own listeners, but passes on only the TCP socket's connection changes. Bind, connect and
 * begin-waiting calls fan out to every inner socket, and Send picks one by the packet's
 * reliability.
 */
using System.Collections.Generic;

using ObtaNo.Util.Logging;
using System.Collections;
using System.Net.Sockets;

namespace ObtaNo.IO
{
	public class MultiSocket : BMSocket, ISocketListener
	{
		private static ILogger log = LoggerFactory.GetLogger("MultiSocket");
		
		protected Dictionary<ConnectionReliability, BMSocket> sockets = new Dictionary<ConnectionReliability, BMSocket>();
		
		protected ArrayList listeners = new ArrayList();

		protected BMSocket handedSocket;


		public static int mid = 0;
		
		
		public MultiSocket()
		{
			sockets.Add(ConnectionReliability.UNRELIABLE, CreateUnreliableSocket());
			CreateSockets();
		}

		/// <summary>
		/// The given UDP socket may also serve other owners; it is kept in handedSocket so Dispose
		/// can leave it open.
		/// </summary>
		public MultiSocket(BMSocket unreliable)
		{
			sockets.Add(ConnectionReliability.UNRELIABLE, unreliable);
			handedSocket = unreliable;
			unreliable.AddListener(this);
			CreateSockets();
		}

		public void AddListener(ISocketListener listener)
		{
			lock(listeners.SyncRoot){
				listeners.Add(listener);
			}
		}


		public virtual bool isSharedConnection()
        {
            return false;
        }
		public void RemoveListener(ISocketListener listener)
		{
			lock(listeners.SyncRoot){
				listeners.Remove(listener);
			}
		}

		public void ProcessPacket(Packet packet)
		{
			lock(listeners.SyncRoot){
				foreach (ISocketListener listener in listeners)
				{
						listener.ProcessPacket(packet);

				}
			}
		}
		/// <summary>
		/// Failures reported by inner sockets are not passed on.
		/// </summary>
		public virtual void SocketFailed(BMSocketException e)
		{
		}

		protected void CreateSockets()
		{
			sockets.Add(ConnectionReliability.RELIABLE_ORDERED, CreateReliableSocket());
		}

		protected BMSocket CreateUnreliableSocket()
		{
			return RegisterEventListeners(new UnreliableSocket());
		}

		protected BMSocket CreateReliableSocket()
		{	
			return RegisterEventListeners(new ReliableSocket());
		}

		protected BMSocket RegisterEventListeners(BMSocket socket)
		{
			socket.AddListener(this);
			return socket;
		}

		public void ConnectSocket(BMAddress address)
		{
			foreach (BMSocket s in sockets.Values)
			{
				s.ConnectSocket(address);
			}
		}

		public void BindSocket(BMAddress address)
		{
			log.Debug("Binding Multisocket");
			foreach (BMSocket s in sockets.Values)
			{
				
				s.BindSocket(address);
			}
		}

		public void WaitForData()
		{
		}

		public void BeginWaitingForData()
		{
			foreach (BMSocket s in sockets.Values)
				s.BeginWaitingForData();
		}

		public void Send(Packet packet, BMAddress address)
		{
			BMSocket socket = null;
			// Packets marked RELIABLE_ORDERED go over TCP; any reliability without its own socket
			// falls back to the UDP socket.
			if (sockets.TryGetValue(packet.Reliability, out socket))
			{
				socket.Send(packet, address);
			}else{
				sockets[ConnectionReliability.UNRELIABLE].Send(packet, address);
			}
		}

		public void Dispose()
		{
			foreach (BMSocket s in sockets.Values)
			{
			    // A shared socket passed in, such as a UDP socket, is left open for its other
			    // owners.
			    if (!s.isSharedConnection() || s != handedSocket)	
					s.Dispose();
			}
		}
		
		/// <summary>
		/// True only when every inner socket reports connected; the loop stops at the first that
		/// does not.
		/// </summary>
		public bool GetConnected(){
			
			bool isConnected = true;
			//don't mark connected until all sockets have connected
			foreach(BMSocket socket in sockets.Values){

				if (! socket.GetConnected()){

					isConnected = false;

					break;
				}
			}

			return isConnected;
		}

		public void SocketConnected(BMSocket socket, bool connected)
		{
			// Events from the UDP socket are ignored, and listeners receive this MultiSocket
			// rather than the inner socket as the sender.
			if (socket is ReliableSocket)
				lock(listeners.SyncRoot){
					foreach (ISocketListener listener in listeners)
				    {
				        listener.SocketConnected( this, connected);
				    }
				}
		}
	}
}
