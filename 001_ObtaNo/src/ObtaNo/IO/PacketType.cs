/*
 * Delegate for received packets plus an enum of seven packet kinds numbered from zero.
 */
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
    public delegate void PacketReceivedEventHandler(Packet packet);

    public enum PacketType
    {
        DATA,
        PING,
        ACK,
        ECHO,
        ANALYSIS,
        KEEP_ALIVE,
        SENDMESSAGE
    }

}
