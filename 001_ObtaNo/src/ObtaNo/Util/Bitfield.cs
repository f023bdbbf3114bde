namespace ObtaNo.Util
{
	/// <summary>
	/// A fixed number of flags, all clear at first.
	/// </summary>
	public class Bitfield
	{
		private bool[] bits;

		public Bitfield(int size)
		{
			bits = new bool[size];
		}
	}
}
