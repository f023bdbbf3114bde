/*
 * Carries a socket error to listeners: one of the numeric type codes below, a message, and the
 * underlying SocketException, which is null for parse errors.
 */
using System.Net.Sockets;

namespace ObtaNo.IO
{
	public class BMSocketException
	{
		public static int SOCKET_FAILED = 1001;
		public static int SOCKET_GENERAL_ERROR = 1002;
		public static int SOCKET_FAILED_SAFE = 1003;

		public static int SOCKET_PARSE_ERROR = 1004;
		public string Message;
		public int type;

		public SocketException exception;

		public BMSocketException(int type, string message, SocketException exception)
		{
			this.type = type;
			Message = message;
			this.exception = exception;
		}
	}
}
