using System;
using System.Net.Sockets;
using System.Net;

using ObtaNo.Util.Logging;
namespace ObtaNo.IO
{
	/// <summary>
	/// This socket represents an UNRELIABLE connection using UDP
	/// </summary>
	/// 
	public class BMBroadcastSocket : UnreliableSocket
	{
		public static ILogger log = LoggerFactory.GetLogger("BMBroadcastSocket");

		public BMBroadcastSocket() :base()
		{
			this.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.Broadcast ,1);
		}


		protected override void Init()
		{

			base.Init();
		}



		public override void SendOnSocket(Packet packet, BMAddress address)
		{
			try
			{ 
				// The destination host is ignored. Every packet goes to the broadcast target
				// (SettingsManager.BROADCAST_ADDRESS) on the given UDP port.
				EndPoint ep = new IPEndPoint(SettingsManager.BROADCAST_ADDRESS, address.unreliablePort);
				
				this.SendTo(packet.ToStream().Buffer, ep);
			}
			catch (SocketException e)
			{
				log.Error("Problem Sending Data " + e.ErrorCode + " -- " + e.Message);
			}
			catch (Exception e)
			{
				log.Error("Problem Sending Data " + e.Message);
				
			}			
		}
	}
}
