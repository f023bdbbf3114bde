/*
 * Serialises a ping as an id string followed by an address object, and reads them back in the same
 * order.
 */
using ObtaNo.IO;

namespace ObtaNo.IO
{
	public class PingMessage : BMExternalisable
	{
		public string UID = "";
		public BMAddress deviceAddress;

		public PingMessage () {
		}
		
		public PingMessage (string id, BMAddress address) {
			this.UID = id;
			this.deviceAddress = address;
		}

		public void WriteExternal (BMStream output) {
			output.WriteUTF (UID);
			output.WriteObject (deviceAddress);
		}

		public void ReadExternal (BMStream input) {
			UID = input.ReadUTF ();
			// The cast throws InvalidCastException if the stream yields some other type.
			deviceAddress = (BMAddress) input.ReadObject();
		}
	}
}
