using System;
namespace ObtaNo.Devices
{
	/// <summary>
	/// Touch changed event arguments.
	/// </summary>
	public class TouchChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the decoded touch set to TouchReceived handlers.
		/// </summary>
		public TouchSet TouchSet;

        public TouchChangedEventArgs(TouchSet touches)
		{
            this.TouchSet = touches;
		}
	}
}
