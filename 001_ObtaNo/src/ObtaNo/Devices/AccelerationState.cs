using ObtaNo.IO;

namespace ObtaNo.Devices
{
	/// <summary>
	/// One accelerometer reading of a phone, in g along its x, y and z axes.
	/// </summary>
	public class AccelerationState : BMExternalisable
	{
		private float x;
		private float y;
		private float z;

		public void WriteExternal(BMStream output)
		{
			output.WriteFloat(x);
			output.WriteFloat(y);
			output.WriteFloat(z);
		}

		public void ReadExternal(BMStream input)
		{
			x = input.ReadFloat();
			y = input.ReadFloat();
			z = input.ReadFloat();
		}

		public UnityEngine.Vector3 ToVector3()
		{
			return new UnityEngine.Vector3(x, y, z);
		}
	}
}
