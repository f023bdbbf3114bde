/*
 * Builds acknowledgement packets that carry only a device id and a channel.
 */
namespace ObtaNo.IO
{
	public sealed class PacketBuilder
	{
		public static Packet BuildAckPacket (string deviceId, int channel) {
			// No message is set, so the written packet's message flag is false.
			Packet ack = new Packet ();
			ack.PacketType = PacketType.ACK;
			ack.DeviceId = deviceId;
			ack.Channel = channel;
			return ack;

		}
	}
}
