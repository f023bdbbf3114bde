/*
 * Base for network connections that share one device store and one liveness check. A timer started
 * in the constructor wakes every ALIVE_TIMER_FREQ ms and measures how long ago each active device
 * was last marked alive. It hands the first device past its limit to DeviceManager to kill.
 * Subclasses supply the interface, packet handling and connect logic. KillDevice removes a device
 * from the store and disposes it, and Dispose stops the timer. Once the static disposing flag is
 * set, every tick returns at once.
 */
using System;
using System.Net.Sockets;
using System.Linq;
using System.Threading;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
    public abstract class AbstractNetConnection : INetConnection
    {
        private static ILogger logger = LoggerFactory.GetLogger("AbstractConnection");

        protected IDeviceStore deviceStore = DeviceStore.GetInstance();

        public static bool disposing = false;

        protected abstract void CreateInterface();

        public abstract void ConnectDevice(BMDevice device);

        public abstract void DisconnectDevice(BMDevice device);

        public abstract void ProcessPacket(Packet packet);

        public abstract void SendPacket(Packet packet, BMAddress address);

        public abstract void SendPacketToAllDevices(Packet packet);

        System.Threading.Timer checkAliveTimer;

        public AbstractNetConnection()
        {
            StartAliveTimer();
        }

        private void StartAliveTimer()
        {
            // The first check runs after 1000 ms, then every ALIVE_TIMER_FREQ ms, on a thread-pool
            // thread, so it can run alongside packet handling.
            checkAliveTimer = new Timer(new TimerCallback(CheckAlive), null, 1000, SettingsManager.ALIVE_TIMER_FREQ);
        }

        private void CheckAlive(Object stateInfo)
        {
            if (AbstractNetConnection.disposing) return;
            long time = DateTime.Now.Ticks;

            if (deviceStore.Size() > 0)
            {
                // Iterates over a ToList copy so the store can change during the loop. The break
                // after a kill means at most one device dies per tick, so several stale devices
                // are removed over successive ticks.
                foreach (BMDevice device in deviceStore.ToList())
                {
                    if (device.GetActive())
                    {
                        long difference = time - device.GetAlive().Ticks;
                        TimeSpan spanAlive = new TimeSpan(difference);
                        // Connected devices are held to MAX_KEEPALIVE_TIMER and all others to
                        // MAX_ALIVE_TIMER, both compared in milliseconds.
                        int maxAlive = device.GetConnectionState() == ConnectionState.CONNECTED ? SettingsManager.MAX_KEEPALIVE_TIMER : SettingsManager.MAX_ALIVE_TIMER;

                        // Ticks are converted to milliseconds. For example, a device last alive
                        // 5000 ms ago against a 3000 ms limit gives 5000 > 3000, so it is stale.
                        if (spanAlive.Ticks / TimeSpan.TicksPerMillisecond > maxAlive)
                        {
							if(device.GetConnectionState() == ConnectionState.CONNECTED) {
								long connected = time - device.GetConnectionTime().Ticks;
								TimeSpan spanConnected = new TimeSpan(connected);
								
								// A connected device whose connection time is under 2 ms old is
								// skipped this tick even if its alive time is old.
								if(spanConnected.Ticks / TimeSpan.TicksPerMillisecond < 2) {
									continue;
								}
								
							}
							
							logger.Debug("No ping received for {0}ms", spanAlive.Ticks / TimeSpan.TicksPerMillisecond);
                            DeviceManager.GetInstance().KillDevice(device);
                            break;
                        }
                    }
                }
            }
        }

        public virtual void KillDevice(BMDevice device)
        {
            logger.Debug("Killing {0} - {1}", device.GetDeviceType(), device.GetDeviceId());

            deviceStore.RemoveDevice(device);
            logger.Debug("Device Removed? " + (!deviceStore.ContainsDevice(device)) + " "+deviceStore.GetDevice(device.GetDeviceId()));
            
            // The device is disposed only after it has left the store, so the store no longer
            // hands it out.
            device.Dispose();
        }

        public virtual void Dispose()
        {
            if (checkAliveTimer != null)
                checkAliveTimer.Dispose();
        }

        public virtual void HandleServerError(string msg)
        {
        }
    }
}
