/*
 * Implements big-endian byte order for EndianBitConverter: the most significant byte goes first in
 * the buffer.
 */
using ObtaNo.Util.Conversion;

namespace ObtaNo.Util.Conversion
{	
	public sealed class BigEndianBitConverter : EndianBitConverter
	{
		public sealed override bool IsLittleEndian()
		{
			return false;
		}

		public sealed override Endianness Endianness
		{
			get
			{
				return Endianness.BigEndian;
			}
		}

		/// <summary>
		/// Writes the lowest byte at the last position and moves backwards; value 0x1234 with bytes
		/// 2 at index 0 gives buffer[0]=0x12, buffer[1]=0x34.
		/// </summary>
		protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
		{
			int endOffset = index + bytes - 1;
			for (int i = 0; i < bytes; i++)
			{
				buffer[endOffset - i] = unchecked((byte)(value & 0xff));
				value >>= 8;
			}
		}

		/// <summary>
		/// Shifts each byte in from the left, so {0x12, 0x34} gives 0x1234.
		/// </summary>
		protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
		{
			long ret = 0;
			for (int i = 0; i < bytesToConvert; i++)
			{
				ret = unchecked((ret << 8) | buffer[startIndex + i]);
			}
			return ret;
		}
	}
}
