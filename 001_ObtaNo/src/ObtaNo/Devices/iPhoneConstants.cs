/*
 * Holds the iPhone screen width and height as mutable static floats.
 */
namespace ObtaNo.Devices {
	public static class iPhoneConstants {
		public static float SCREEN_WIDTH = 320f;
		public static float SCREEN_HEIGHT = 480f;
	}
}
