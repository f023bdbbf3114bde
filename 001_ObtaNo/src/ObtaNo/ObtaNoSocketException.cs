using System.Net.Sockets;

namespace ObtaNo
{
	/// <summary>
	/// A SOCKET_ERROR, carrying the socket's own exception.
	/// </summary>
	public class ObtaNoSocketException : ObtaNoException
	{
		public SocketException exception;

		public ObtaNoSocketException(string message, SocketException exception)
			: base(SOCKET_ERROR, message)
		{
			this.exception = exception;
		}
	}
}
