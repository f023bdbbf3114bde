/*
 * Keeps devices in a two-level synchronized table, keyed first by DeviceType and then by device
 * id, behind one shared instance from GetInstance. Each method holds the outer table's SyncRoot
 * for its whole walk, so calls from the alive timer and from socket threads don't interleave
 * part-way. Lookups by id alone scan every type table and return the first match. Dispose and
 * Clear dispose the stored devices before emptying the tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
namespace ObtaNo.Devices
{
	public class DeviceStore : IDeviceStore
	{
		private static ILogger log = LoggerFactory.GetLogger("DeviceStore");
		
		/// <summary>
		/// Outer table maps a DeviceType to an inner synchronized Hashtable of id to device; an
		/// inner table is created on the first add of its type and stays in place, possibly empty,
		/// after removes.
		/// </summary>
		protected Hashtable devices=Hashtable.Synchronized(new Hashtable());
		
		/// <summary>
		/// Set on the first GetInstance call and never reset, so Dispose and Clear empty the store
		/// but later GetInstance calls return the same object.
		/// </summary>
		private static IDeviceStore instance;
		private static readonly object instanceLock = new object();
		
		/// <summary>
		/// Under a lock, so two threads calling this at the same time get the same store.
		/// </summary>
		public static IDeviceStore GetInstance ()
		{
			lock(instanceLock){
			IDeviceStore store = instance==null ? new DeviceStore() : instance;
			instance = store;
			return store;
			}
		}
		
		/// <summary>
		/// Disposes devices while the store lock is held, skipping null entries, then clears each
		/// type table and finally the outer table.
		/// </summary>
		public void Dispose ()
		{
			lock(devices.SyncRoot){
				IDictionaryEnumerator typeEnum=devices.GetEnumerator();
				UnityEngine.Debug.Log("got an typeenum: "+typeEnum);
				while(typeEnum.MoveNext()){
					Hashtable typeTable=(Hashtable) typeEnum.Value;
					UnityEngine.Debug.Log("got a device:"+typeTable);
					IDictionaryEnumerator deviceEnum=typeTable.GetEnumerator();
					UnityEngine.Debug.Log("got an devieenum:"+deviceEnum);
					while(deviceEnum.MoveNext()){
						BMDevice d =(BMDevice) deviceEnum.Value;
						if(d!=null)
							d.Dispose();
					}
					typeTable.Clear();
				}
				devices.Clear();
			}
		}

		/// <summary>
		/// A null id is rejected before locking, since a Hashtable key can't be null.
		/// </summary>
		public void AddDevice (BMDevice device)
		{
			if (device.GetDeviceId () == null) {
				throw new Exception("Trying to add a device to the DeviceStore without a valid id");
			}
			lock(devices.SyncRoot){
				DeviceType type = device.GetDeviceType ();
				if (!devices.ContainsKey (type)) {
					//create synchronized hashtables here
					devices.Add (type, Hashtable.Synchronized(new Hashtable()));
				}
				Hashtable typeTable=(Hashtable)devices[type];
				// A duplicate is only logged, and the device already stored is kept.
				if (typeTable.Contains (device.GetDeviceId ())) {
					log.Warn ("Trying to add a device to the DeviceStore that's already in there!");
					return;
				}
				typeTable.Add (device.GetDeviceId (), device);
			}
		}

		/// <summary>
		/// An unknown id or a type never added leaves the store unchanged; the emptied inner table
		/// is kept.
		/// </summary>
		public void RemoveDevice (BMDevice device)
		{
			lock(devices.SyncRoot){
				DeviceType type = device.GetDeviceType ();
				UnityEngine.Debug.Log ("FOUND THE DEVICE TYPE: " + type);
				if (devices.ContainsKey (type)) {
					Hashtable typeTable = (Hashtable)devices [type];
					typeTable.Remove (device.GetDeviceId ());
					UnityEngine.Debug.Log ("REMOVED!");
				}
			}
		}

		/// <summary>
		/// Looks only under the device's own type, so if the same id is stored under another type
		/// this returns false while ContainsDevice(string) returns true.
		/// </summary>
		public bool ContainsDevice (BMDevice device)
		{
			lock(devices.SyncRoot){
				if (!devices.ContainsKey (device.GetDeviceType ())) {
					return false;
				}
				Hashtable typeTable = (Hashtable)devices [device.GetDeviceType ()];
				return typeTable.ContainsKey (device.GetDeviceId ());
			}
		}
		
		/// <summary>
		/// Scans all type tables, comparing ids with string ==, which compares by value; discovery
		/// uses this id-only check before adding a new device.
		/// </summary>
		public bool ContainsDevice (string id)
		{
			lock(devices.SyncRoot){
				IDictionaryEnumerator typeEnum=devices.GetEnumerator();
				while(typeEnum.MoveNext()){
					Hashtable typeTable=(Hashtable) typeEnum.Value;
					IDictionaryEnumerator deviceEnum=typeTable.GetEnumerator();
					while(deviceEnum.MoveNext()){
						BMDevice d =(BMDevice) deviceEnum.Value;
						if(d.GetDeviceId()==id){
							return true;
						}
					}
				}
				return false;
			}
		}

		/**
	 * Returns the device associated with the given type and id
	 * @param type the DeviceType of a device
	 * @param id the unique id associated with the device
	 * @return the specified device or null if no device matches the type/id
	 */
		public BMDevice GetDevice (DeviceType type, string id)
		{
			lock(devices.SyncRoot){
				if (devices.ContainsKey(type))
				{
					Hashtable typeTable=(Hashtable)devices[type];
					IDictionaryEnumerator deviceEnum=typeTable.GetEnumerator();
					while(deviceEnum.MoveNext()){
						BMDevice device =(BMDevice) deviceEnum.Value;
						if(device.GetDeviceId()==id)
						{
							return device;
						}
					}
				}
				return null;
			}
		}
		
		/// <summary>
		/// Returns the first match in Hashtable enumeration order, which is unspecified, so if one
		/// id sits under two types either device may come back.
		/// </summary>
		public BMDevice GetDevice(string id){
			lock(devices.SyncRoot){
				IDictionaryEnumerator typeEnum=devices.GetEnumerator();
				while(typeEnum.MoveNext()){
					Hashtable typeTable=(Hashtable) typeEnum.Value;
					IDictionaryEnumerator deviceEnum=typeTable.GetEnumerator();
					while(deviceEnum.MoveNext()){
						BMDevice d =(BMDevice) deviceEnum.Value;
						if(d.GetDeviceId()==id){
							return d;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The array holds the devices from ToList's snapshot, so later adds and removes don't
		/// change it.
		/// </summary>
		public BMDevice[] ToArray ()
		{
			List<BMDevice> d=ToList();
			BMDevice[] l=new BMDevice[d.Count];
			d.CopyTo(l);
			return l;
		}

		/// <summary>
		/// Returns an empty array, not null, for a type never added.
		/// </summary>
		public BMDevice[] GetDevicesOfType (DeviceType type)
		{
			lock(devices.SyncRoot){
				if (devices.ContainsKey(type))
				{
					BMDevice[] devs=new BMDevice[((Hashtable)devices [type]).Count];
					Hashtable typeTable=(Hashtable)devices[type];
					IDictionaryEnumerator deviceEnum=typeTable.GetEnumerator();
					int index=0;
					while(deviceEnum.MoveNext()){
						BMDevice d =(BMDevice) deviceEnum.Value;
						devs[index]=d;
						index++;
					}
					return devs;
				}
				return new BMDevice[0];
			}
		}
		
		/// <summary>
		/// Returns the first device whose GetSocket() equals the argument; order across types is
		/// Hashtable enumeration order.
		/// </summary>
		public BMDevice GetDeviceBySocket(BMSocket socket){
			lock(devices.SyncRoot){
				IDictionaryEnumerator typeEnum=devices.GetEnumerator();
				while(typeEnum.MoveNext()){
					Hashtable typeTable=(Hashtable) typeEnum.Value;
					IDictionaryEnumerator deviceEnum=typeTable.GetEnumerator();
					while(deviceEnum.MoveNext()){
						BMDevice d =(BMDevice) deviceEnum.Value;
						if(d.GetSocket()==socket)
						{
							return d;
						}
					}
				}
				return null;	
			}
		}

		/// <summary>
		/// Builds a new list under the lock, so callers such as CheckAlive can loop over it while
		/// devices are added or removed; the list holds references to the stored devices.
		/// </summary>
		public List<BMDevice> ToList(){
			lock(devices.SyncRoot){
				List<BMDevice> d=new List<BMDevice>();
				IDictionaryEnumerator typeEnum=devices.GetEnumerator();
				while(typeEnum.MoveNext()){
					Hashtable typeTable=(Hashtable) typeEnum.Value;
					IDictionaryEnumerator deviceEnum=typeTable.GetEnumerator();
					while(deviceEnum.MoveNext()){
						d.Add((BMDevice)deviceEnum.Value);
					}
				}
				return d;
			}
		}

		/**
	 * Clears all devices from the device store
	 */
		public void Clear ()
		{
			// Each device is disposed before its type table is emptied, and the outer table is
			// cleared last, so the next AddDevice recreates the type tables.
			lock(devices.SyncRoot){
			foreach(Hashtable t in devices.Values){
				IDictionaryEnumerator deviceEnum=t.GetEnumerator();
				while(deviceEnum.MoveNext()){
					BMDevice d =(BMDevice) deviceEnum.Value;
					d.Dispose();
				}
				t.Clear();
			}
			devices.Clear();
			}
		}

		/**
	 * Returns the total count of devices added to the device store
	 * @return the count of devices added to the device store
	 */
		public int Size ()
		{
			// Sums the inner counts under the lock; empty type tables left by RemoveDevice add
			// zero.
			int count=0;
			lock(devices.SyncRoot)
			foreach(Hashtable t in devices.Values){
				count+=t.Count;
			}
			return count;
		}
	}
}
