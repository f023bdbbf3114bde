namespace ObtaNo.Devices {
	public delegate void AccelerationReceivedEventHandler(object sender, AccelerationChangedEventArgs e);
    public delegate void AccelerometerChangedEventHandler (object sender, AccelerationChangedEventArgs e);
}
