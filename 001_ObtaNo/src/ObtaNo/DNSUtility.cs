using System.Net;
using System.Net.Sockets;

namespace ObtaNo
{
	/// <summary>
	/// Looks up this machine's address, which the game announces to phones in its pings.
	/// </summary>
	public static class DNSUtility
	{
		/// <summary>
		/// The first IPv4 address the host name resolves to, else the loopback address.
		/// </summary>
		public static IPAddress Address
		{
			get
			{
				try
				{
					foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
					{
						if (address.AddressFamily == AddressFamily.InterNetwork)
							return address;
					}
				}
				catch (SocketException)
				{
				}
				return IPAddress.Loopback;
			}
		}
	}
}
