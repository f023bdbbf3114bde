/*
 * Orders bytes least significant first, serving the base converter's To and GetBytes methods
 * through its two overrides.
 */
namespace ObtaNo.Util.Conversion
{
	public sealed class LittleEndianBitConverter : EndianBitConverter
	{
		public sealed override bool IsLittleEndian()
		{
			return true;
		}

		public sealed override Endianness Endianness
		{
			get
			{
				return Endianness.LittleEndian;
			}
		}

		protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
		{
			for (int i = 0; i < bytes; i++)
			{
				buffer[index + i] = unchecked((byte)(value & 0xff));
				value >>= 8;
			}
		}

		protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
		{
			long ret = 0;
			for (int i = 0; i < bytesToConvert; i++)
			{
				// Walks from the last byte back to the first, so bytes 0x34 0x12 give 0x1234.
				ret = unchecked((ret << 8) | buffer[startIndex + bytesToConvert - 1 - i]);
			}
			return ret;
		}
	}
}
