namespace ObtaNo
{
	/// <summary>
	/// A connection failure. Not an Exception: it is handed to ServerError handlers rather than thrown.
	/// </summary>
	public class ObtaNoException
	{
		public static int SOCKET_ERROR = 1;
		public static int FATAL_ERROR = 2;
		public static int ACK_TIMEOUT = 3;

		public int type;
		public string message;

		public ObtaNoException(int type, string message)
		{
			this.type = type;
			this.message = message;
		}
	}
}
