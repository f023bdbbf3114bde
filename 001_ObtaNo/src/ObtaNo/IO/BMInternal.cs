using System.Collections.Generic;

namespace ObtaNo.IO {
	/// <summary>
	/// Invocation of a method on the server, or return invocation on the device.
	/// </summary>
	public class BMInvoke: BMExternalisable {
	
		private int id;
		private string method;
		private object[] paramsList;
		/// <summary>
		/// Starts empty rather than null, so WriteExternal has a string to write when no return
		/// method is set.
		/// </summary>
		private string returnMethod = "";

		public BMInvoke () {
		}

		public BMInvoke(int id, string method) {
			this.id = id;
			this.method = method;
			this.paramsList = new object[0];
		}

		public BMInvoke(int id, string method, object[] paramsList) {
			this.id = id;
			this.method = method;
			this.paramsList = paramsList;
		}

		/// <summary>
		/// Field order must match WriteExternal: id, method, returnMethod, parameter count, then
		/// that many BMParameter objects.
		/// </summary>
		public void ReadExternal(BMStream stream) {
			id = stream.ReadInt();
			method = stream.ReadUTF();
			returnMethod = stream.ReadUTF();
			int size = stream.ReadInt();
			// With a count of zero, paramsList is left as it was, which is null for an instance
			// made with the parameterless constructor.
			if (size > 0) {
				List<object> readParams = new List<object>();
				for(int i=0; i<size; i++) {
					BMParameter variant = (BMParameter)stream.ReadObject();
					readParams.Add(variant.Value);
				}
				paramsList = readParams.ToArray();
			}
			
		}

		/// <summary>
		/// Writes the external.
		/// 
		/// Doesn't write opType. Need to add that in the class that extends this one
		/// that doesn't specifically need to be sent.
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public void WriteExternal(BMStream stream) {
			stream.WriteInt(id);
			stream.WriteUTF(method);
			stream.WriteUTF(returnMethod);
			// A null list is written as count 0 and reads back as no parameters; new object[]{5,
			// "a"} writes count 2 and then two BMParameter objects.
			if(paramsList!=null) {
				stream.WriteInt(paramsList.Length);
			    foreach (object obj in paramsList) {
					stream.WriteObject(new BMParameter(obj));
				}
			} else {
				stream.WriteInt(0);
			}
		}

		/**
		 * The name of the method that needs to be invoked on the client.
		 */
		public string Method {
			get{ return method; }
			set{ method = value; }
		}

		/**
		 * The name of the method that this needs to call back.
		 */
		public string ReturnMethod {
			get{ return returnMethod; }
			set{ returnMethod = value; }
		}

		/**
		 * The invocation ID.
		 */
		public int ID {
			get { return id; }
		}

		public object[] Params {
			get{ return paramsList; }
			set{ paramsList = value; }
		}

	}

	/// <summary>
	/// Used for sending method invocation parameters.
	/// </summary>
	public class BMParameter: BMExternalisable {

		private object val;

		public BMParameter () {
		}

		public BMParameter (object val)
		{
			this.val = val;
		}

		public void ReadExternal(BMStream stream)
		{

			string type = stream.ReadUTF();
			// Every tag but "@" is followed by the byte count that WriteExternal puts before the value.
			int length = type == "@" ? 0 : stream.ReadInt();

			// One-character type tag; an unrecognised tag reads only that count and leaves val as
			// it was.
			switch (type) {
            
			    case "i":	
				val = stream.ReadInt();
				break;
			case "I":	
				val = stream.ReadUnsignedInt();
				break;
			case "s":
				val = stream.ReadShort();
				break;
			case "S":
				val = stream.ReadUnsignedShort();
				break;
			case "f":
				val = stream.ReadFloat();
				break;
			case "d":
				val = stream.ReadDouble();
				break;
			case "*":
				val = stream.ReadUTFBytes(length);
				break;
			case "@":
				val = stream.ReadObject();
				break;
			}
		}

		/// <summary>
		/// See comments in BMInvoke
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public void WriteExternal(BMStream stream)
		{

			// val must be non-null, since GetType on null throws NullReferenceException.
			System.Type type = val.GetType();
			string encode = BMRegistry.GetEncodingForType(type.Name);
			
			stream.WriteUTF(encode);
			// Externalisable values follow the tag as a nested object rather than as raw bytes.
			if (val is BMExternalisable) {
				stream.WriteObject(val);
			} else {
				byte[] tempBytes = null;
				// The listed primitives are written as a length prefix, then BitConverter bytes in
				// the machine's byte order; an Int32 gives length 4 plus four bytes. Any other
				// type writes only the tag.
				switch (type.Name) {
			
			
			        case "Int16":
				tempBytes = System.BitConverter.GetBytes((short)val);
				break;
			case "Int32":
				tempBytes = System.BitConverter.GetBytes((int)val);
				break;
			case "UInt32":
				tempBytes = System.BitConverter.GetBytes((uint)val);
				break;
			case "Single":
				tempBytes = System.BitConverter.GetBytes((float)val);
				break;
			case "Double":
				tempBytes = System.BitConverter.GetBytes((double)val);
				break;
			case "String":
                                    // Strings get their UTF-8 byte count, then the bytes, so "é"
                                    // is written with length 2.
                                    System.Text.Encoding utf8 = new System.Text.UTF8Encoding();
                                    
                                    byte[] utf8Bytes = utf8.GetBytes(val as string);
                                    
				stream.WriteInt(utf8Bytes.Length);
				stream.WriteBytes(utf8Bytes);
				break;
			}
			   if (tempBytes != null) {
				stream.WriteInt(tempBytes.Length);
				stream.WriteBytes(tempBytes);
				}
			}

		}

		public object Value {
			get{ return val; }
			set{ val = value; }
		}

	}
	
	public class Responder {
		
		object target;
		string resultMethod;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ObtaNo.IO.Responder"/> class.
		/// </summary>
		/// <param name='target'>
		/// Target.
		/// </param>
		/// <param name='resultMethod'>
		/// Sets the result method, invoked on the target with the parameters of the returned invocation.
		/// </param>
		public Responder(object target, string resultMethod){
			this.target = target;
			this.resultMethod = resultMethod;
		}
		
		/// <summary>
		/// Invoke the specified invocation.
		/// </summary>
		/// <param name='invocation'>
		/// Invocation.
		/// </param>
		public object Invoke(BMInvoke invocation){
			try{
				// Calls the named method by reflection with the invocation's parameters; their
				// count and types must match an overload. Any exception, including one thrown
				// inside the method, is logged and null returned.
				return target.GetType().InvokeMember(resultMethod, System.Reflection.BindingFlags.InvokeMethod, null, target, invocation.Params);
			}catch(System.Exception e){
				UnityEngine.Debug.LogError("Exception invoking method: " + e);
			}
			return null;

		}
		
	}
	
	/// <summary>
	/// List of responders sent to the mobile device.
	/// </summary>
	public class ResponderList {
		
		private Dictionary<int, Responder> responders = new Dictionary<int, Responder>();

		private int id = 0;

		public ResponderList(){
		}

		/// <summary>
		/// IDs count up from 0 and are not reused while the counter stays below int.MaxValue.
		/// </summary>
		public int Add(Responder responder) {
			int newID = GetNextId();
			responders.Add(newID, responder);
			return newID;
		}

		/// <summary>
		/// Removes the responder as it returns it, so each ID answers once; a repeat or unknown ID
		/// gives null.
		/// </summary>
		public Responder GetAtIndex(int i) {
			Responder tempResponder = null;
			if(responders.TryGetValue(i, out tempResponder)) {
				responders.Remove(i);
			}
			return tempResponder;
		}

		private int GetNextId() {
			return id++;
		}
	}

}
