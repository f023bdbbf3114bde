namespace ObtaNo.IO
{
	/// <summary>
	/// Keeps the last string a device sent on this channel in value; the reader clears it once read.
	/// </summary>
	public class StringChannel : NetChannel
	{
		public string value = "";

		public StringChannel(int channel, ConnectionReliability reliability) : base(channel)
		{
			this.reliability = reliability;
			Connect();
		}

		public override void ReadPacket(Packet packet)
		{
			if (packet.Message != null)
			{
				value = ((StringLiteral)packet.Message).value;
			}
		}
	}
}
