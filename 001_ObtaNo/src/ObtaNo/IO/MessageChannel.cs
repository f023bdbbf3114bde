using System;
using ObtaNo.IO;

namespace ObtaNo.IO
{
    ///
    /// Upon receiving a Request, Client will Invoke the requested method with the provided "Params".
    /// After Invoking the provided method if a return type is provided (OnReturn), the result will be sent
    /// back to the sender by invoking the return method with the result as a parameter.
    /// 
	public class MessageChannel : NetChannel
	{
		private ResponderList responders = new ResponderList();
		private object client;

		public MessageChannel (int channel) : base (channel)
		{
			// Set before Connect so the channel opens with reliable ordered delivery.
			reliability = ConnectionReliability.RELIABLE_ORDERED;
			Connect ();
		}

		public void Call (string method, params object[] paramsList) {
			Call (method, null, paramsList);
		}

		public void Call (string method, Responder responder, params object[] paramsList) {
			// -1 marks a call that expects no result back.
			int id = -1;
			if (responder != null) {
				id = responders.Add (responder);
			}

			BMInvoke message = new BMInvoke (id, method, paramsList);
			SendPacketToAddress (Packet.CreatePacket (PacketType.DATA, message), Device.GetAddress ());
		}

		public override void ReadPacket (Packet packet)
		{
			BMInvoke message = (BMInvoke) packet.Message;
			// When no responder is found for the ID, the method is invoked on client by name.
			Responder responder = responders.GetAtIndex (message.ID);
			if (responder == null) {
				responder = new Responder (client, message.Method);
			}

			Object result = responder.Invoke(message);
			// A null result sends nothing back. Otherwise the incoming message is reused as the
			// reply, with its method switched to ReturnMethod when one is set.
			if (result != null) {
				message.Params = new object[1];
				message.Params[0] = result;
				if (message.ReturnMethod != "") {
					message.Method = message.ReturnMethod;
					message.ReturnMethod = "";
				}
				SendPacketToAddress (Packet.CreatePacket (PacketType.DATA, message), Device.GetAddress ());
			}
		}

		public object Client {
			get { return client; }
			set { client = value; }
		}
	}
}
