using System;
using System.Net;
using System.Net.Sockets;

namespace ObtaNo.IO
{
	public class WinsockIoctl
    {
        /// <summary>
        /// unchecked lets this code, which has the high bit set, be stored as a negative int.
        /// </summary>
        public const int SIO_ROUTING_INTERFACE_QUERY = unchecked((int)0xC8000014);
        public const int SIO_ADDRESS_LIST_QUERY = 0x48000016;
    }

    /// <summary>  Converts the IP endpoint to a sockaddr structure. </summary>
    internal class SockaddrConvert
	{
        /// <summary>  Gets the bytes of the sockaddr representation of this endpoint. </summary>
		/// <param name="endPoint">The one being queried. </param>
        /// <returns>  The bytes. </returns>
		public static byte[] GetSockaddrBytes(IPEndPoint endPoint) {
			SocketAddress sockAddr = endPoint.Serialize();
			// Copies byte by byte through the SocketAddress indexer.
			byte[] sockBytes = new byte[sockAddr.Size];
			for (int i = 0; i < sockAddr.Size; i++) sockBytes[i] = sockAddr[i];
			return sockBytes;
		}

		/// <summary>  Creates a new IPEndPoint from the specified bytes (GetSockaddrBytes backwards)</summary>
		/// <param name="sockaddrBytes">  The sockaddr bytes. </param>
        /// <returns>  Null if the byte array had an unknown address family (AF_*) or the endpoint
		/// 			otherwise.</returns>
		public static IPEndPoint GetEndPoint (byte[] sockaddrBytes) {
			IPEndPoint endPoint = null;
			IPAddress address;
			// The family is read in machine byte order from the first two bytes.
			UInt16 family = BitConverter.ToUInt16(sockaddrBytes, 0);

			if (family == (int)AddressFamily.InterNetwork) {
				// The port is stored big-endian at offset 2; for example, bytes 0x1F, 0x90 give
				// 8080.
				UInt16 port4 = (UInt16)((sockaddrBytes[2] << 8) | sockaddrBytes[3]);
				address = new IPAddress(BitConverter.ToUInt32(sockaddrBytes, 4));
				endPoint = new IPEndPoint(address, port4);
			} else if (family == (int)AddressFamily.InterNetworkV6) {
				byte[] addr6 = new byte[16];
				UInt16 port6 = (UInt16)((sockaddrBytes[2] << 8) | sockaddrBytes[3]);
				// The IPv6 address starts at offset 8, after the 4-byte flow info field.
				Array.Copy(sockaddrBytes, 8, addr6, 0, 16);
				address = new IPAddress(addr6);
				endPoint = new IPEndPoint(address, port6);
			} else {
				// Unknown families are only logged, so null is returned.
				Console.WriteLine("GetEndPoint: Unknown address family: {0}", family);
			}
			return endPoint;
		}
	}
}
