/*
 * A guard flag that init sets once; later calls change nothing.
 */
namespace ObtaNo.Devices
{
	public static class iPhoneRefStorage
	{
		public static void init ()
		{
			if (!initialised) {
				initialised = true;
			}
		}
		
		private static bool initialised = false;
	}
}
