/*
 * Contract for objects that write and read their own fields through a BMStream;
 * BMStream.ReadObject calls ReadExternal.
 */
using ObtaNo.Devices;

namespace ObtaNo.IO
{
	public interface BMExternalisable {
		void WriteExternal(BMStream output);
		void ReadExternal(BMStream input);
	}
}
