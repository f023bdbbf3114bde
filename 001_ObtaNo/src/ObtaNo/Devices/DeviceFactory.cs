/*
 * Maps a DeviceType to a factory that creates the matching BMDevice subclass from a name and an
 * id. Callers get a factory from GetFactory and then call NewDevice on it.
 */
namespace ObtaNo.Devices
{
	public abstract class DeviceFactory : IDeviceFactory {

		#region IDeviceFactory Members
		public abstract BMDevice NewDevice(string name, string id);
		
		#endregion

		/// <summary>
		/// Returns null for any DeviceType that is not iPhone, Android or Unity, so callers must
		/// check before calling NewDevice.
		/// </summary>
		public static IDeviceFactory GetFactory (DeviceType deviceType) {
			IDeviceFactory factory = null;
			switch (deviceType) {
				case DeviceType.iPhone:
					factory = new iPhoneDeviceFactory();
					break;
				case DeviceType.Android:
					factory = new AndroidDeviceFactory();
					break;
				case DeviceType.Unity:
					factory = new UnityDeviceFactory();
					break;
			}
			return factory;
		}
	}

	/// <summary>
	/// Each concrete factory passes name and id unchanged to the constructor of its device type.
	/// </summary>
	public class UnityDeviceFactory : DeviceFactory {

		#region IDeviceFactory Members

		public override BMDevice NewDevice(string name, string id)
		{
			return new UnityDevice(name, id);
		}

		#endregion
	}

	public class iPhoneDeviceFactory : DeviceFactory {

		#region IDeviceFactory Members
		public override BMDevice NewDevice (string name, string id) {
			return new iPhone (name, id);
		}

		#endregion
	}
	
	public class AndroidDeviceFactory : DeviceFactory {
		#region IDeviceFactory Members
		public override BMDevice NewDevice (string name, string id) {
			return new Android (name, id);
		}
		#endregion
	}
}
