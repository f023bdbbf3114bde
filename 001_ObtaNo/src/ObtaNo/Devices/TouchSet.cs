using ObtaNo.Util.Logging;
using ObtaNo.IO;

namespace ObtaNo.Devices
{
	/// <summary>
	/// A set of Touches
	/// </summary>
	public class TouchSet : BMExternalisable
	{
		private TouchState[] touches;

		#region BMExternalisable implementation

		/// <summary>
		/// Writes the external.
		/// </summary>
		/// <param name='output'>
		/// Output.
		/// </param>
		public void WriteExternal (BMStream output)
		{
			// The count goes ahead of the entries so ReadExternal knows how many TouchState
			// records follow. touches must be set first.
			int count = touches.Length;
			output.WriteInt(count);
			for (int i = 0; i < count; i++) {
				touches[i].WriteExternal(output);
			}
		}
		
		/// <summary>
		/// Reads the external.
		/// </summary>
		/// <param name='input'>
		/// Input.
		/// </param>
		public void ReadExternal (BMStream input)
		{
			// Mirrors WriteExternal: an int count, then that many TouchState records. Zero gives
			// an empty array, and a negative count makes the allocation throw.
			int count = input.ReadInt();
			
			touches = new TouchState[count];
			
			for (int i = 0; i < count; i++) {
				TouchState touch = new TouchState();
				touch.ReadExternal(input);
				touches[i] = touch;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Gets the touches.
		/// </summary>
		/// <value>
		/// The touches.
		/// </value>
		public TouchState[] Touches {
			get { return touches; }
		}
	}
}
