namespace ObtaNo.Devices
{
	/// <summary>
	/// Keeps the last touches received, as they came.
	/// </summary>
	public class DefaultTouchManager : ITouchManager
	{
		public TouchState[] touches { get; set; }

		public void reset()
		{
			touches = null;
		}
	}
}
