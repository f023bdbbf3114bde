/*
 * Serialises a device and an address as a pair. ReadExternal reads them back in the same order
 * WriteExternal writes them.
 */
namespace ObtaNo.IO
{
	public class AckPacket : BMExternalisable
	{
		public BMDevice device;
		public BMAddress address;
		
		public AckPacket () {
		}
		
		public AckPacket (BMDevice device, BMAddress address)
		{
			this.device = device;
			this.address = address;
		}


		public void WriteExternal (BMStream output) {
			output.WriteObject (device);
			output.WriteObject (address);
		}

		public void ReadExternal (BMStream input) {
			// The casts throw InvalidCastException if the stream yields objects of other types.
			device = (BMDevice) input.ReadObject ();
			address = (BMAddress) input.ReadObject();
		}
	}
}
