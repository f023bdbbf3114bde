/*
 * Callbacks a listener receives from a BMSocket: incoming packets, connection changes and socket
 * failures.
 */
namespace ObtaNo.IO
{
    public interface ISocketListener {
        void ProcessPacket(Packet packet);
        void SocketConnected(BMSocket socket, bool connected);
        void SocketFailed(BMSocketException e);
    }
}
