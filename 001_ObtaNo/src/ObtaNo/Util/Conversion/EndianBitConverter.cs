using System;

namespace ObtaNo.Util.Conversion
{
	/// <summary>
	/// Converts between values and bytes in the byte order of the subclass.
	/// </summary>
	public abstract class EndianBitConverter
	{
		private static LittleEndianBitConverter little = new LittleEndianBitConverter();
		private static BigEndianBitConverter big = new BigEndianBitConverter();

		public static LittleEndianBitConverter Little
		{
			get { return little; }
		}

		public static BigEndianBitConverter Big
		{
			get { return big; }
		}

		public abstract bool IsLittleEndian();

		public abstract Endianness Endianness { get; }

		/// <summary>
		/// Writes the lowest <paramref name="bytes"/> bytes of value into buffer from index on.
		/// </summary>
		protected abstract void CopyBytesImpl(long value, int bytes, byte[] buffer, int index);

		/// <summary>
		/// Reads bytesToConvert bytes from startIndex on as one unsigned number.
		/// </summary>
		protected abstract long FromBytes(byte[] buffer, int startIndex, int bytesToConvert);

		public bool ToBoolean(byte[] value, int startIndex)
		{
			return value[startIndex] != 0;
		}

		public short ToInt16(byte[] value, int startIndex)
		{
			return unchecked((short)FromBytes(value, startIndex, 2));
		}

		public int ToInt32(byte[] value, int startIndex)
		{
			return unchecked((int)FromBytes(value, startIndex, 4));
		}

		public long ToInt64(byte[] value, int startIndex)
		{
			return FromBytes(value, startIndex, 8);
		}

		public float ToSingle(byte[] value, int startIndex)
		{
			return BitConverter.Int32BitsToSingle(ToInt32(value, startIndex));
		}

		public double ToDouble(byte[] value, int startIndex)
		{
			return BitConverter.Int64BitsToDouble(ToInt64(value, startIndex));
		}

		public byte[] GetBytes(bool value)
		{
			return new byte[] { value ? (byte)1 : (byte)0 };
		}

		public byte[] GetBytes(short value)
		{
			return GetBytes(value, 2);
		}

		public byte[] GetBytes(int value)
		{
			return GetBytes(value, 4);
		}

		private byte[] GetBytes(long value, int bytes)
		{
			byte[] buffer = new byte[bytes];
			CopyBytesImpl(value, bytes, buffer, 0);
			return buffer;
		}
	}
}
