namespace ObtaNo.Devices
{
	/// <summary>
	/// This class holds values for units conversions between device coordinate space, unity coordinate space
	/// and anything else that we find that we need
	/// </summary>
	public static class AndroidConstants
	{
		/// <summary>
		/// The width of the android dev1 in coordinate space.
		/// </summary>
		public static float SCREEN_WIDTH=320;
		/// <summary>
		/// Device coordinate size in the same units that the touch data uses.
		/// </summary>
		public static float SCREEN_HEIGHT=480;
	}
}
