/*
 * Assigns short ids to serialisable types and maps primitive type names to one-character codes,
 * with both tables filled once by the static constructor. Ids come from a shared counter in call
 * order. GetId and GetType translate between a Type and its id, and GetEncodingForType gives the
 * code for a type name.
 */
using System;
using System.Collections.Generic;


using ObtaNo.Devices;
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
	/**
	 * This class registers all the external classes for serialisation along
	 * the network.
	 */ 
	public static class BMRegistry
	{
       
		private static Dictionary<string, Type> classToType = new Dictionary<string, Type>();
		private static Dictionary<Type, string> typeToClass = new Dictionary<Type, string>();

        private static Dictionary<Type, short> typeToId = new Dictionary<Type, short>();
        private static Dictionary<short, Type> idToType = new Dictionary<short, Type>();

        /// <summary>
        /// Kept in both directions so that a name finds its code and a code finds its name.
        /// </summary>
        private static Dictionary<string, string> typeToEncoding = new Dictionary<string, string>();
        private static Dictionary<string, string> encodingToType = new Dictionary<string, string>();

        /// <summary>
        /// Next id to hand out; it starts at zero, so Packet, registered first, gets 0 and
        /// BMAddress gets 1.
        /// </summary>
        private static short counter = 0;

		private static bool initialised = false;
		
		/// <summary>
		/// The static constructor runs before the first use of any static member, so lookups see
		/// the filled tables.
		/// </summary>
		static BMRegistry ()
		{
			// Note, be careful that this is not run after any other static constructors
			if (!initialised) {
				initialised = true;
				RegisterTypes ();
                RegisterEncodings();
                RegisterClassMappings();
            }			
		}
		
		
		/// <summary>
		/// Register any other types we use here.
		/// </summary>
		private static void RegisterTypes ()
		{
			// Make the packet first
            RegisterType(new Packet().GetType());

            // Each registration takes the next id, so inserting or moving a line here shifts the
            // id of every type after it.
            RegisterType(new BMAddress().GetType());
            RegisterType(new BMAddressList().GetType());


			RegisterType(new BMParameter().GetType());
			RegisterType(new BMInvoke().GetType());

            RegisterType(new ObtaNo.Devices.AccelerationState().GetType());
            RegisterType(new ObtaNo.Devices.TouchSet().GetType());
            RegisterType(new ObtaNo.Devices.iPhone().GetType());
			RegisterType (new UnityDevice("", "").GetType());

            RegisterType(new AckPacket().GetType());
            RegisterType(new ObtaNo.Devices.Android().GetType());

            RegisterType(new PingMessage().GetType());
            RegisterType(new StringLiteral().GetType());
            RegisterType (new BMShake ().GetType());
            
            RegisterType(new BMByteChunk().GetType());

		}

        private static void RegisterEncodings()
        {
            RegisterEncoding("Int32", "i");
            RegisterEncoding("UInt32", "I");
            RegisterEncoding("Int16", "s");
            RegisterEncoding("Single", "f");
            RegisterEncoding("Double", "d");
            RegisterEncoding("String", "*");
        }

        /// <summary>
        /// Adding a type name or code that is already present throws, because Dictionary.Add
        /// rejects duplicate keys.
        /// </summary>
        private static void RegisterEncoding(string typeName, string encoding)
        {
            typeToEncoding.Add(typeName, encoding);
            encodingToType.Add(encoding, typeName);
        }

        public static string GetEncodingForType(string typeName)
        {
            // Names without a code, such as "Int64", fall through to "@".
            string result = "";
            if (typeToEncoding.TryGetValue(typeName, out result))
            {
                return result;
            }
            else
            {
                return "@";
            }
 
        }

		/// <summary>
		/// Add any other class mappings, not types, here.
		/// </summary>
		private static void RegisterClassMappings ()
		{

		}

        public static short RegisterType(Type t)
		{
            // Post-increment returns the current counter and then advances it; registering the
            // same Type twice throws from Add after the counter has already moved.
            short id = counter++;
            typeToId.Add(t, id);
            idToType.Add(id, t);
            return id;
		}
		
		public static Type GetType (short id)
		{
            Type t;
            if (idToType.TryGetValue(id, out t))
            {
                return t;
            }
            else {
                // Unknown ids yield null rather than throwing.
                return null;
            }
		}

        public static short GetId(Type t)
        {
            // -1 marks a type that was never registered, since valid ids start at 0.
            short result = -1;
            if (typeToId.TryGetValue(t, out result))
            {
                return result;
            }
            else
            {
                return -1;
            }
        }
	}

}
