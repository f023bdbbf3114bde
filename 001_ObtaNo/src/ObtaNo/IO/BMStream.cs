/*
 * Reads and writes typed values at a single cursor inside a fixed-size byte array. Primitives go
 * through a byte converter. Strings are a two-byte length followed by UTF-8 bytes. Objects are a
 * registry encoding string, a short type id from BMRegistry, then the fields written by the
 * object's BMExternalisable methods. Reads and writes move the same pointer, so reading back data
 * just written needs a new stream over the same bytes; the copy constructor starts at zero.
 */
using System.Text;
using System;
using ObtaNo.Util.Logging;
using ObtaNo.Util.Conversion;


namespace ObtaNo.IO
{
    /*Summary
     * BMStream is the class used to define how data is read and written to be translated between
     * The two platforms for AS3 and C#
    */
	public class BMStream
	{
        private static ILogger log = LoggerFactory.GetLogger("BMStream");
        private static EndianBitConverter bitConverter;

        /// <summary>
        /// Picks EndianBitConverter.Little when System.BitConverter reports a little-endian host,
        /// and Big otherwise.
        /// </summary>
        static BMStream()
        {
            if (System.BitConverter.IsLittleEndian)
            {
                bitConverter = EndianBitConverter.Little;
            } 
            else 
            {
                bitConverter = EndianBitConverter.Big;
            }
        }

        private byte[] buffer;
        /// <summary>
        /// The shared read and write cursor; it starts at 0 in every constructor, including the
        /// copy constructor.
        /// </summary>
        private int pointer = 0;
        private System.Text.Encoding stringEncoder = new System.Text.UTF8Encoding();

        public BMStream ()
        {
            // Capacity is fixed here; Write never grows the array.
            buffer = new byte[SettingsManager.WRITE_BUFFER_SIZE];
        }

        public BMStream (int size)
        {
            buffer = new byte[size];
        }

        public BMStream(byte[] buffer)
        {
            // The caller's array is used directly, not copied, so later changes to it show
            // through.
            this.buffer = buffer;
        }

        public BMStream(BMStream stream)
        {
            // Copies the whole backing array, not only the first Size bytes, and the new stream's
            // pointer starts at 0.
            buffer = new byte[stream.buffer.Length];
            //Copies over buffer of bmstream to new stream
            Array.Copy(stream.buffer, this.buffer, buffer.Length);
        }

        public bool ReadBoolean()
        {
            bool tmp = bitConverter.ToBoolean(this.buffer, pointer);
            this.pointer += 1;
            return tmp;
        }
        public double ReadDouble()
        {
            double tmp = bitConverter.ToDouble(this.buffer, pointer);
            this.pointer+=8;
            return tmp;
        }

        public float ReadFloat()
        {
            float tmp = bitConverter.ToSingle(this.buffer, pointer);
            this.pointer += 4;
            return tmp;
        }

        public long ReadLong()
        {
            long tmp = bitConverter.ToInt64(this.buffer, pointer);
            this.pointer += 8;
            return tmp;
        }

        public int ReadInt()
        {
            int tmp = bitConverter.ToInt32(this.buffer, pointer);
            this.pointer += 4;
            return tmp;
        }

        public short ReadShort()
        {
            short tmp = bitConverter.ToInt16(this.buffer, pointer);
            this.pointer += 2;
            return tmp;
        }

		public int ReadUnsignedByte(){
			return 0;
		}

		public uint ReadUnsignedInt(){
            // Reads four bytes as a signed int and casts, so a stored -1 comes back as 4294967295.
            uint tmp = (uint)bitConverter.ToInt32(buffer, pointer);
            pointer += 4;
            return tmp;
		}

		public int ReadUnsignedShort(){
			return 0;
		}

		public String ReadUTF(){
            // Layout matches WriteUTF: a signed two-byte length, then that many UTF-8 bytes;
            // reading "hi" moves the pointer 2 + 2 = 4 bytes.
            int stringlen = ReadShort();
            string tmp = stringEncoder.GetString(buffer, pointer, stringlen);
            pointer += stringlen;
			return tmp;
		}

		public String ReadUTFBytes(int Length){
            // Unlike ReadUTF, no length prefix is read; the caller gives the byte count.
            string tmp = stringEncoder.GetString(buffer, pointer, Length);
            pointer += Length;
			return tmp;
		}

        /*Summary
         * Instantiates a new Object of the type which was passed to the stream
         * Used to encode and translate the objects across platforms as well
         * */
        public object ReadObject(bool allowPacket)
        {
            // The encoding string is read only to move the cursor to the type id; its value is not
            // used.
            string encodedString = ReadUTF();
            short typeId = ReadShort();
            Type t = BMRegistry.GetType(typeId);
            //Pings are rejected when packets are not allowed
            if (!allowPacket && t != null  && typeId == 0)
            {
                log.Debug("DONTA LLOW PING!!!");
                // The replacement buffer is one byte longer, with a zero at index 0 and the old
                // bytes shifted up by one. The pointer is left unchanged and null is returned.
                byte[] tmpBuffer = new byte[buffer.Length + 1]; 
                tmpBuffer[0] = 0;
                buffer.CopyTo(tmpBuffer, 1);
                buffer = tmpBuffer;
                log.Debug("made new buffer");
                return null;
            }
            if (t != null)
            {
                // The registered type needs a parameterless constructor and must implement
                // BMExternalisable, otherwise creation or the cast throws.
                BMExternalisable o = (BMExternalisable)Activator.CreateInstance(t);
                try
                {
                    // ReadExternal continues from the current pointer, so it must read fields in
                    // the order WriteExternal wrote them.
                    o.ReadExternal(this);
                }
                catch (BMStreamException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    // Any other failure is logged with the instance and type, then rethrown.
                    log.Error("Problem reading instance of object from stream: {0}, [{1}], {2}", e.Message, o, t);
                    throw;
                }
                return o;
            }
            // An unregistered id is logged and reported as a BMStreamException with
            // UNDEFINED_TYPE.
            log.Error("There is no Type defined for ref (" + typeId + ")");
            throw new BMStreamException(BMStreamException.UNDEFINED_TYPE, "There is not Type for " + typeId);
        }

        public object ReadObject()
        {
            return ReadObject(true);
        }

		public void Write(byte[] buffer){
            // Throws if the bytes do not fit between the pointer and the end of the array; in that
            // case nothing is copied and the pointer does not move.
            Array.Copy(buffer, 0, this.buffer, pointer, buffer.Length);
            pointer += buffer.Length;
		}

		public void WriteInt(int Value){
			Write(bitConverter.GetBytes(Value));
		}

		public void WriteShort(short Value){
			Write (bitConverter.GetBytes(Value));
		}

		public void WriteBoolean(Boolean Value){
			Write (bitConverter.GetBytes(Value));
		}

		public void WriteBytes(byte[] bytes){
			Write(bytes);
		}

		public void WriteBytes(byte[] bytes, int offset){

		}

		public void WriteBytes(byte[] bytes, int offset, int length){

		}

		/// <summary>
		/// WriteDouble, WriteFloat, WriteLong and WriteUnsignedInt use System.BitConverter, which
		/// gives the host's byte order; the other writers use bitConverter.
		/// </summary>
		public void WriteDouble(double Value){
            Write(BitConverter.GetBytes(Value));
		}

		public void WriteFloat(float Value){
			Write(BitConverter.GetBytes(Value));
		}

		public void WriteLong(long Value){
			Write(BitConverter.GetBytes(Value));
		}

		public void WriteMultiByte(String Value, String Encoding){

		}

		public void WriteUnsignedInt(uint Value){
			Write(BitConverter.GetBytes(Value));
		}

        public void WriteUTF(string value)
        {
            byte[] tmp = stringEncoder.GetBytes(value);
            // The length prefix is a signed short, so the round trip with ReadUTF holds for
            // encodings of up to 32767 bytes.
            WriteShort((short)tmp.Length);
            Write(tmp);
        }

		public void WriteUTFBytes(String Value){

		}

        /*Summary
         * Gets the name of the class instance that is used, searchs via type and encodes it to C#
         * */
		public void WriteObject(object Value)
		{
            // Type.Name has no namespace, so the registry lookup uses the short class name; a null
            // Value throws here.
            String className = Value.GetType().Name;
            String encodedString = BMRegistry.GetEncodingForType(className);
            WriteUTF(encodedString);
            short typeId = BMRegistry.GetId(Value.GetType());
            WriteShort(typeId);
			// A value that is not BMExternalisable gets only the header: the encoding string and
			// the type id.
			if(Value is BMExternalisable){
				((BMExternalisable)Value).WriteExternal(this);
			}
           
			return;
		}

		/// <summary>
		/// Returns the whole backing array, including unused capacity past Size.
		/// </summary>
		public byte[] Buffer {
			get {
				return buffer;
			}
		}

        /// <summary>
        /// The number of bytes read or written so far, which is the cursor position.
        /// </summary>
        public int Size
        {
            get { return pointer; }
        }
	}
}
