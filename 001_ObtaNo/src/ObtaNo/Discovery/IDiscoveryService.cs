/*
 * The service contract that DeviceManager subscribes to: start and stop discovery, kill a device,
 * and events for completed discovery, killed devices and added devices.
 */
using System.Collections.Generic;
using ObtaNo.Devices;

namespace ObtaNo.Discovery {
    public delegate void DiscoveryCompleteEvent(List<BMDevice> devices);

    public interface IDiscoveryService {

		event DiscoveryCompleteEvent DiscoveryComplete;
		event DeviceKilledEvent DeviceKilled;
        event DeviceAddedEvent DeviceAdded;

		void StartDiscovery();
		void StopDiscovery();
        void Dispose();
		void KillDevice(BMDevice device);
	}

}
