using ObtaNo.IO;

namespace ObtaNo.Devices
{
	/// <summary>
	/// Receives a device's acceleration packets and raises them as events.
	/// </summary>
	public class AccelerationChannel : NetChannel
	{
		public event AccelerationReceivedEventHandler AccelerationReceived;

		public AccelerationChannel(int channel) : base(channel)
		{
			reliability = ConnectionReliability.RELIABLE_ORDERED;
			Connect();
		}

		public override void ReadPacket(Packet packet)
		{
			if (AccelerationReceived != null && packet.Message != null)
			{
				AccelerationReceived(this, new AccelerationChangedEventArgs((AccelerationState)packet.Message));
			}
		}
	}
}
