/*
 * Declares two delegate types with the same signature, both taking AccelerationChangedEventArgs.
 * That class wraps one AccelerationState reading in a public, writable field that its constructor
 * sets.
 */
namespace ObtaNo.Devices {
	public delegate void AccelerationReceivedEventHandler(object sender, AccelerationChangedEventArgs e);
    public delegate void AccelerometerChangedEventHandler (object sender, AccelerationChangedEventArgs e);

	/// <summary>
	/// Carries one acceleration reading to the handlers.
	/// </summary>
	public class AccelerationChangedEventArgs : System.EventArgs {
		public AccelerationState AccelerationState;

		public AccelerationChangedEventArgs(AccelerationState acceleration) {
			this.AccelerationState = acceleration;
		}
	}
}
