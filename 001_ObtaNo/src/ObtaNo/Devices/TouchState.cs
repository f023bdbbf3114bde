using ObtaNo.Util.Logging;
using ObtaNo.IO;
using ObtaNo.Util;

namespace ObtaNo.Devices
{
	/// <summary>
	/// An individual touch (a state), represented as an object
	/// </summary>
	public class TouchState : BMExternalisable
	{
		private Point M_position;
		private TouchPhase M_phase;
		private Point normalisedPosition;
		
		private int M_touchID;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ObtaNo.Devices.TouchState"/> class.
		/// </summary>
		public TouchState() {
			M_position = Point.ZERO;
			normalisedPosition = Point.ZERO;
		}
		
		#region BMExternalisable implementation

		/// <summary>
		/// Writes the external.
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public void WriteExternal (BMStream stream)
		{
			// Wire layout is x, y as floats, then phase and touch ID as ints. ReadExternal reads
			// in this order, so both must change together.
			stream.WriteFloat(M_position.x);
			stream.WriteFloat(M_position.y);
			stream.WriteInt ((int) M_phase);
			stream.WriteInt(M_touchID);
		}
		
		/// <summary>
		/// Reads the external.
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public void ReadExternal (BMStream stream)
		{
			if (M_position == null) {
				position = Point.ZERO;
			}
			// Fields are set on the point returned by the getter, which bypasses the setter.
			// NormalisePosition is therefore called explicitly below.
			position.x = stream.ReadFloat();
			position.y = stream.ReadFloat();
			// The int is cast without a range check, so an unknown value becomes an unnamed
			// TouchPhase.
			M_phase = (TouchPhase) stream.ReadInt();
			M_touchID = stream.ReadInt();
			
			NormalisePosition();
		}
		#endregion
		
		/**
		 * Normalised the position into [0,1]
		 */ 
		protected void NormalisePosition ()
		{
			// Normalise the position
			if (normalisedPosition == null) {
				normalisedPosition = Point.ZERO;
			}
			// A position at half of SCREEN_WIDTH and half of SCREEN_HEIGHT gives (0.5, 0.5).
			// Results stay in [0,1] only while the raw position is on screen.
			normalisedPosition.x = M_position.x / iPhoneConstants.SCREEN_WIDTH;
			normalisedPosition.y = M_position.y / iPhoneConstants.SCREEN_HEIGHT;
		}	
		
		#region Getters and Setters
		/// <summary>
		/// Gets or sets the position. 
		/// This method will automatically normalise the 
		/// position against [0,1]
		/// </summary>
		/// <value>
		/// The position.
		/// </value>
		public Point position {
			get { return M_position; }
			set { 
				// Assigning a point refreshes the normalised value, but changing fields of the
				// returned point does not.
				M_position = value; 
				NormalisePosition();
			}
		}
		
		/// <summary>
		/// Gets the position divided by the screen size.
		/// </summary>
		/// <value>
		/// The normalised position.
		/// </value>
		public Point NormalisedPosition {

			get { return normalisedPosition; }
		}
		
		/// <summary>
		/// Gets or sets the phase.
		/// </summary>
		/// <value>
		/// The phase.
		/// </value>
		public TouchPhase phase {
			get { return M_phase; }
			set { M_phase = value; }
		}

		/// <summary>
		/// Sets the phase.
		/// </summary>
		/// <param name='p'>
		/// P.
		/// </param>
		public void setPhase(int p) {
			// Casts without validation, same as ReadExternal.
			phase = (TouchPhase) p;
		}
		
		
		/// <summary>
		/// Gets or sets the touch I.
		/// </summary>
		/// <value>
		/// The touch I.
		/// </value>
		public int touchID {
			get { return M_touchID; }
			set { M_touchID = value; }
		}
		
		#endregion
		
		/// <summary>
		/// Clone this instance with the passed in phase
		/// </summary>
		/// <param name='newPhase'>
		/// New phase.
		/// </param>
		public TouchState clone (int newPhase)
		{
			// Going through the position setter recomputes the normalised position for the clone.
			// Only the phase differs from this instance.
			TouchState res = new TouchState();
			res.position = position;
			res.touchID = touchID;
			res.phase = (TouchPhase) newPhase;
			return res;
		}

		/// <summary>
		/// To the string.
		/// </summary>
		/// <returns>
		/// The string.
		/// </returns>
		public override string ToString () {
			return "TouchData [" +  M_position.x + ", " + position.y + "]";
		}
	}
}
