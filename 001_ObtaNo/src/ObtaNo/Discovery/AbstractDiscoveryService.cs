using System;
using System.Threading;
using System.Net.Sockets;
using System.Timers;
using ObtaNo;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
using ObtaNo.Devices;
namespace ObtaNo.Discovery
{
	public class AbstractDiscoveryService: IDiscoveryService
	{
		protected static ILogger logger=LoggerFactory.GetLogger("AbstractDiscovery");
		public virtual event DiscoveryCompleteEvent DiscoveryComplete ;
		public event DeviceKilledEvent DeviceKilled ;
		public virtual event DeviceAddedEvent DeviceAdded;
		/// <summary>
		/// The timer that will check the device alive status
		/// </summary>
		protected System.Timers.Timer checkAliveTimer;
		
		protected IDeviceStore deviceStore;
		
		/// <summary>
		/// timer value that allows us to determine how long after losing a received message we want
		/// to kill off a connection.
		/// </summary>
		private int keepAliveTimer=SettingsManager.MAX_KEEPALIVE_TIMER;
		private int pingAliveTimer=SettingsManager.MAX_ALIVE_TIMER;
		
		/// <summary>
		/// Creates the discovery service, activating the alive timer, and grabbing a copy of the currently
		/// active device store
		/// </summary>
		public AbstractDiscoveryService()
		{
			// The timer starts before deviceStore is assigned, so CheckAlive must not fire before
			// the next line runs.
			StartAliveTimer();
			deviceStore=DeviceStore.GetInstance();
		}
		
		public virtual void StartDiscovery(){}
		
		public virtual void StopDiscovery(){}
		
		public void Dispose(){
			StopDiscovery();
			if(checkAliveTimer!=null)
				checkAliveTimer.Stop();
		}
		
		/// <summary>
		/// The default timer for keep alive messages, lets us calculate if a device is still alive
		/// </summary>
		protected int KeepAliveTimer{
			get{return keepAliveTimer;}
			set{keepAliveTimer=value;}
		}
		
		protected int PingAliveTimer{
			get{return pingAliveTimer;}
			set{pingAliveTimer=value;}
		}
		
		/// <summary>
		/// Runs on a System.Timers thread pool thread, so CheckAlive runs concurrently with socket
		/// callbacks.
		/// </summary>
		protected virtual void StartAliveTimer(){
			//Start the alive timer
			checkAliveTimer=new System.Timers.Timer(SettingsManager.ALIVE_TIMER_FREQ);
			checkAliveTimer.Elapsed+=new ElapsedEventHandler(CheckAlive);
			checkAliveTimer.Start();
		}
		
		/// <summary>
		/// Called by the AliveTimer, checks for devices whose packets have not been responded to, and
		/// kills them in a nice way. Of course, a user can plunge a cord in their machine anytime
		/// they please, they don't tell us that they plan to do so (as my sister used to tell me).
		/// Hence, we don't want to kill the phone too nicely either.
		/// </summary>
		protected virtual void CheckAlive(object sender, System.Timers.ElapsedEventArgs e){
			// Ticks are read once so every device in this pass is measured against the same
			// instant.
			long now=DateTime.Now.Ticks;
			if(deviceStore.Size()>0)
			{
				// Iterates a snapshot list, so KillDevice handlers may remove devices from the
				// store without breaking this loop.
				foreach(BMDevice device in deviceStore.ToList())
				{
					if(device.GetActive())
					{
						long nowMinusAlive=now-device.GetAlive().Ticks;
						TimeSpan diff=new TimeSpan(nowMinusAlive);
						// Connected devices are judged by KeepAliveTimer, all other states by
						// PingAliveTimer; both are in milliseconds.
						int killTimer=(device.GetConnectionState()==ConnectionState.CONNECTED ? KeepAliveTimer : PingAliveTimer);
						// Ticks over milliseconds, e.g. 35,000,000 ticks / 10,000 = 3500 ms, which
						// is killed if killTimer is 3000.
						if(diff.Ticks/TimeSpan.TicksPerMillisecond>killTimer)
						{
							//if the device is set to a state of connected, then check the time of when
							//it was connected, if the time of connection is some very small delta, then just let it go
							//since we likely loss one or two pings while it was connecting, and taking the network thread down is bad
							//it will be killed next loop if we don't hear anything
							if(device.GetConnectionState()==ConnectionState.CONNECTED)
							{
								long nowMinusConnectionTime=now-device.GetConnectionTime().Ticks;
								TimeSpan cdiff=new TimeSpan(nowMinusConnectionTime);
								logger.Debug("Time since Connectiong: "+nowMinusConnectionTime/TimeSpan.TicksPerMillisecond);
								// A device connected less than 2000 ms ago is spared this pass and
								// checked again on the next timer tick.
								if(cdiff.Ticks/TimeSpan.TicksPerMillisecond<2000)
								{
									continue;
								}

							}
							logger.Debug("No data received for {0}ms [{1}ms]",diff.Ticks/TimeSpan.TicksPerMillisecond,killTimer);
							KillDevice(device);
							// At most one device is killed per timer tick; any others that are
							// overdue wait for later ticks.
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Only raises DeviceKilled; removing and disposing the device is left to the handlers.
		/// </summary>
		public virtual void KillDevice(BMDevice device){
			if(DeviceKilled!=null)
			{
				DeviceKilled(device);
			}
		}
	}
}
