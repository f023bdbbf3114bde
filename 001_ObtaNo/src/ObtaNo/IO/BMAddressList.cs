/*
 * Wraps an array of BMAddress and serialises it as an int count followed by each address written
 * as an object.
 */
namespace ObtaNo.IO
{
	public class BMAddressList : BMExternalisable
	{		
		/// <summary>
		/// Null until the array constructor or ReadExternal sets it; Length, Get and WriteExternal
		/// all need it set first.
		/// </summary>
		private BMAddress[] list;
		
		public BMAddressList ()
		{
		}

		public BMAddressList (BMAddress[] list) {
			this.list = list;
		}

		public BMAddress Get(int index) {
			return list[index];
		}

		public void ReadExternal(BMStream stream) {
			int length = stream.ReadInt();
			// A negative count from the stream makes this allocation throw.
			list = new BMAddress[length];
			for (int i = 0; i < length; i++) {
				list[i] = (BMAddress) stream.ReadObject();
			}
		}

		public void WriteExternal(BMStream stream) {
			stream.WriteInt(list.Length);
			foreach(BMAddress address in list) {
				stream.WriteObject(address);
			}
		}

		public int Length {
			get { return list.Length; }
		}
	}
}
