namespace ObtaNo.Devices
{
	/// <summary>
	/// The game's own device: the connection pings phones in its name, and the game's packets go
	/// out with its type, id and name.
	/// </summary>
	public class UnityDevice : AbstractDevice
	{
		public UnityDevice(string deviceName, string deviceId) : base(deviceName, deviceId)
		{
			deviceType = DeviceType.Unity;
		}
	}
}
