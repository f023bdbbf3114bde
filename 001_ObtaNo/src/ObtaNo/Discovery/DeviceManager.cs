/*
 * Connects an IDiscoveryService to the shared DeviceStore and re-raises the service's events.
 * After GetInstance or the constructor, Initialize must attach a service; until then Start, Stop
 * and KillDevice do nothing, because each skips a null server. Each completed discovery reconciles
 * the store with the discovered list, raising DeviceKilled for vanished devices that are not
 * connected and DeviceAdded for new ones. Dispose stops and detaches the service and clears the
 * singleton.
 */
using System;
using System.Collections.Generic;
using ObtaNo.Devices;
using ObtaNo.IO;
using ObtaNo.Util.Logging;


namespace ObtaNo.Discovery
{
	public delegate void DeviceKilledEvent(BMDevice device);
    public delegate void DeviceAddedEvent(BMDevice device);

	public class DeviceManager
	{
		private static ILogger log = LoggerFactory.GetLogger("DeviceManager");

		public event DeviceKilledEvent DeviceKilled;

        public event DeviceAddedEvent DeviceAdded;

		protected IDiscoveryService server;

        protected System.Timers.Timer timer;

		private List<BMDevice> devices;
        protected List<BMDevice> Devices
        {
            get { return devices; }
            set { devices = value; }
        }

		protected IDeviceStore deviceStore;
        protected static DeviceManager instance;

        /// <summary>
        /// Creates the shared instance lazily on first call; Dispose sets it back to null, so the
        /// next call builds a fresh manager.
        /// </summary>
        public static DeviceManager GetInstance()
        {
            if (instance == null) instance = new DeviceManager();
            return instance;
        }

		public DeviceManager()
		{
			deviceStore = DeviceStore.GetInstance();
		}

		/// <summary>
		/// Returns this so the call can chain after GetInstance. Calling it twice with the same
		/// service subscribes each handler twice, so each event then fires twice.
		/// </summary>
		public DeviceManager Initialize(IDiscoveryService server){
			this.server = server;
			server.DiscoveryComplete += new DiscoveryCompleteEvent(server_DiscoveryComplete);
			server.DeviceKilled += new DeviceKilledEvent(server_DeviceKilled);
            server.DeviceAdded += new DeviceAddedEvent(server_DeviceAdded);

			return this;
		}

		public void KillDevice(BMDevice device)
		{
			if(server != null) server.KillDevice(device);
		}

        void server_DeviceAdded(BMDevice device)
        {
            if (DeviceAdded != null) DeviceAdded(device);
        }

		private void server_DeviceKilled(BMDevice device)
		{
            log.Debug("Killing the device from DM");
			if(DeviceKilled != null) DeviceKilled(device);
		}

		/// <summary>
		/// Example: the store holds A (CONNECTED) and B (DISCONNECTED), and discovery returns B and
		/// C. A is absent but connected, so it is not reported. B is found, its alive time is
		/// refreshed and it moves to AVAILABLE. C is stored and announced through DeviceAdded.
		/// </summary>
		private void server_DiscoveryComplete(List<BMDevice> devices)
		{
            // A stored device missing from the discovered list is reported as killed only when it
            // is not CONNECTED, and it is not removed from the store here.
            foreach (BMDevice device in DeviceStore.GetInstance().ToList()) {
                bool deviceExists = false;

                foreach (BMDevice discoveredDevice in devices) {
                    if (discoveredDevice.GetDeviceId() == device.GetDeviceId())
                    {
                        deviceExists = true;
                        break;
                    }
                }
                if (!deviceExists)
                {
                    if (device.GetConnectionState() != ConnectionState.CONNECTED)
                    {
                        if (DeviceKilled != null) DeviceKilled(device);
                    }
                }
            }

            foreach (BMDevice device in devices)
            {
                // Matching is by device id; for a known id the stored instance is updated and the
                // discovered instance is ignored.
                BMDevice storedDevice = deviceStore.GetDevice(device.GetDeviceId());
                if (storedDevice == null) 
                {
                    UnityEngine.Debug.Log("connecting 1st device: " + device + " from DM" + device.GetConnectionState());
                    this.deviceStore.AddDevice(device);
                    // The new device is stored either way, but its alive time is set and
                    // DeviceAdded is raised only when the event has subscribers.
                    if (DeviceAdded != null)
                    {
                        device.SetAlive(DateTime.Now);
                        DeviceAdded(device);
                    }
                } 
                else 
                {
                    // A known device is refreshed only when DeviceAdded has subscribers; any state
                    // other than CONNECTED or AVAILABLE is changed to AVAILABLE.
                    if (DeviceAdded != null)
                    {
                        UnityEngine.Debug.Log("connecting device: " + storedDevice + " from DM" + storedDevice.GetConnectionState());
                        storedDevice.SetAlive(DateTime.Now);
                        if (storedDevice.GetConnectionState() != ConnectionState.CONNECTED && storedDevice.GetConnectionState() != ConnectionState.AVAILABLE)
                            storedDevice.UpdateConnectionState(ConnectionState.AVAILABLE);
                    }
                }
            }
            // Keeps the discovered list itself, not the contents of the store.
            this.Devices = devices;
		}

		public void Start(){
			if(server != null) server.StartDiscovery();
		}

		public void Stop(){
            log.Debug("Stopping server if found");
			if(server != null) server.StopDiscovery();
		}

		public void Dispose()
		{
            log.Debug("Inside dispose, stopping server");
			Stop();
            log.Debug("server should be stopped");

            // Removal works with new delegate instances because delegates compare equal by target
            // and method.
            if (server != null)
            {
                server.DiscoveryComplete -= new DiscoveryCompleteEvent(server_DiscoveryComplete);
                server.DeviceKilled -= new DeviceKilledEvent(server_DeviceKilled);
                server.DeviceAdded -= new DeviceAddedEvent(server_DeviceAdded);
                server.Dispose();
            }
			server = null;
            // Clearing the static instance makes GetInstance build a new manager; this one is left
            // without a service.
            instance = null;
		}
        
	}
}
