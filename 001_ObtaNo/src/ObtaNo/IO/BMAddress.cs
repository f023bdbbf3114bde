/*
 * Holds an IP address with two ports, one for unreliable and one for reliable traffic, and caches
 * an IPEndPoint for each. On the wire it is the address as text, then the unreliable port, then
 * the reliable port.
 */
using System;
using System.Net;

namespace ObtaNo.IO
{
	public class BMAddress : BMExternalisable
	{
		public IPAddress address;
		public int unreliablePort;
		public int reliablePort;

		// Calculated from IP and ports
		private IPEndPoint unreliableEndPoint;
		/// <summary>
		/// Constructors and ReadExternal rebuild both endpoints through ValidateEndPoints;
		/// assigning the public fields directly leaves the cached endpoints as they were.
		/// </summary>
		private IPEndPoint reliableEndPoint;
		
		/// <summary>
		/// Address and both endpoints stay null until ReadExternal fills them.
		/// </summary>
		public BMAddress() {
		}

		/// <summary>
		/// Both ports stay 0 here, so each endpoint is address:0.
		/// </summary>
		public BMAddress (IPAddress address) {
			this.address = address;
			ValidateEndPoints();
		}

		public BMAddress (IPAddress address, int unreliablePort, int reliablePort)
		{
			this.address = address;
			this.unreliablePort = unreliablePort;
			this.reliablePort = reliablePort;
			ValidateEndPoints();
		}

		public BMAddress (string address, int unreliablePort, int reliablePort) {
			this.address = IPAddress.Parse(address);
			this.unreliablePort = unreliablePort;
			this.reliablePort = reliablePort;
			ValidateEndPoints();
		}

		#region RCS Specific

		/// <summary>
		/// A parse error is caught and printed rather than thrown.
		/// </summary>
		public void ReadExternal(BMStream stream)
		{
			string rawAddress = stream.ReadUTF();
			try {
				this.address = IPAddress.Parse(rawAddress);
				this.unreliablePort = stream.ReadInt();
				this.reliablePort = stream.ReadInt();
				ValidateEndPoints();
			} catch (Exception) {
				Console.WriteLine("Address could not be parsed {0}", rawAddress);	
			}
		}

		public void WriteExternal(BMStream stream)
		{
			stream.WriteUTF(address.ToString());
			stream.WriteInt(this.unreliablePort);
			stream.WriteInt(this.reliablePort);
		}

		#endregion

		public string ToString() {
			return "BMAddress[" + address + ":" + unreliablePort + ":" + reliablePort + "]";
		}

		private void ValidateEndPoints() {
			// IPEndPoint throws on a null address or a port outside 0 to 65535, so every
			// constructor that calls this needs valid values.
			unreliableEndPoint = new IPEndPoint (address, unreliablePort);
			reliableEndPoint = new IPEndPoint (address, reliablePort);
		}

		public IPEndPoint UnreliableEndPoint {
			get { return unreliableEndPoint; }
		}

		public IPEndPoint ReliableEndPoint {
			get { return reliableEndPoint; }
		}
	}
}
