/*
 * Socket contract: register ISocketListener callbacks, connect or bind to a BMAddress, wait for
 * data, send packets to an address, and report whether the socket is connected or shared.
 */
namespace ObtaNo.IO
{
	public delegate void SocketConnectedEventHandler(BMSocket socket, bool connected);

	public interface BMSocket {
		void AddListener(ISocketListener listener);
		void RemoveListener(ISocketListener listener);
		void ConnectSocket(BMAddress address);
		void BindSocket(BMAddress address);
		void WaitForData();
        void BeginWaitingForData();
		void Send(Packet packet, BMAddress address);
        void Dispose();
        bool GetConnected();
        bool isSharedConnection();
		            
	}

}
