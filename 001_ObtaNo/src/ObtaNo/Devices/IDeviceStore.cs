using System;
using System.Collections.Generic;
using ObtaNo.IO;


namespace ObtaNo.Devices {
    /// <summary>
    /// This interface represents a general store.
    /// </summary>
	public interface IDeviceStore : IDisposable
    {
	
        /// <summary>
        /// Method to add a device object to the store.
        /// </summary>
        /// <param name="device">The device to add.</param>
		void AddDevice(BMDevice device);


        /// <summary>
        /// Method to remove a device object from the store.
        /// </summary>
        /// <param name="device">The device to remove.</param>
		void RemoveDevice(BMDevice device);
	
        /// <summary>
        /// Method to fetch an device object based on the device's id.
        /// </summary>
        /// <param name="id">The id of the device to fetch.</param>
        /// <returns>The instance of the device object with the matching id or null.</returns>
		BMDevice GetDevice(String id);

        /// <summary>
        /// Method to fetch device object based on the device's type and id.
        /// </summary>
        /// <param name="type">The type of the device to fetch</param>
        /// <param name="id">The id of the device to fetch.</param>
        /// <returns>The instance of the device object with the matching type and id or null.</returns>
        BMDevice GetDevice(DeviceType type, String id);
		
        /// <summary>
        /// Method to fected an device object based on a given socket bound to a device object.
        /// </summary>
        /// <param name="socket">The socket bound to the device object.</param>
        /// <returns>The instance of the device object boud to the given socket.</returns>
        BMDevice GetDeviceBySocket(BMSocket socket);
	
        /// <summary>
        /// Method to return all of the devices of a specific type as an array.
        /// </summary>
        /// <param name="type">The type of the device to filter on.</param>
        /// <returns>The array of devices of the specified type.</returns>
        BMDevice[] GetDevicesOfType(DeviceType type);
	
        /// <summary>
        /// Method to return a list of all devices currently stored in this store.
        /// </summary>
        /// <returns>All of the devices currently object in this device store.</returns>
        BMDevice[] ToArray();
		
        /// <summary>
        /// Method to determine if a given device is currently contained in this store.
        /// </summary>
        /// <param name="device">The device instance to find.</param>
        /// <returns>True if the device object has a matching id.</returns>
		bool ContainsDevice(BMDevice device);
	
        /// <summary>
        /// Method to determine if a given device id is currently contained in this store.
        /// </summary>
        /// <param name="id">The device id to find.</param>
        /// <returns>True if a device is found in this store with a matching id.</returns>
		bool ContainsDevice(String id);
		
        /// <summary>
        /// Method to remove all devices from this store.
        /// </summary>
        void Clear();
		
        /// <summary>
        /// Method to determine the number of devices currently in this store.
        /// </summary>
        /// <returns>The number of devices in this store.</returns>
        int Size();

        /// <summary>
        /// Returns the stored devices as a List. DeviceManager raises DeviceKilled while it loops
        /// over this list, so a handler that removes devices from the store works only if this list
        /// is separate from the store's own.
        /// </summary>
        List<BMDevice> ToList();
        
    }
}
