namespace ObtaNo.Util
{
	/// <summary>
	/// A point in device coordinates; a class, so its holder can change x and y in place.
	/// </summary>
	public class Point
	{
		public float x;
		public float y;

		public Point(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// A new origin point on each call, since callers change the point they get.
		/// </summary>
		public static Point ZERO
		{
			get { return new Point(0, 0); }
		}
	}
}
