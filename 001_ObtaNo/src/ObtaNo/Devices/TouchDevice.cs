/*
 * Adds acceleration and touch input to a device. CreateChannels builds the base message channel
 * plus an acceleration and a touch channel, each wired to a handler here that stores the latest
 * value and re-raises it as this device's event. Touch data lives in the touch manager and is read
 * and replaced under the static touchLocker. SendMessage forwards calls to the message channel
 * only while connected.
 */
using System;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
namespace ObtaNo.Devices
{
	public class TouchDevice: AbstractDevice
	{
		/// <summary>
		/// Kept apart from MESSAGE_CHANNEL (3): channels are stored by id, so a repeated id would
		/// replace the earlier channel.
		/// </summary>
		static protected int ACCELERATION_CHANNEL=1;
		static protected int TOUCH_CHANNEL=2;
		
		public event AccelerometerChangedEventHandler AccelerationChanged;
		protected UnityEngine.Vector3 M_acceleration;

		protected TouchState[] M_touches;
		/// <summary>
		/// Static, so one lock is shared by every TouchDevice; it guards touchManager and the
		/// touches read through it.
		/// </summary>
		public static System.Object touchLocker=new System.Object();
		protected ITouchManager touchManager;

		public event TouchChangedEventHandler TouchChanged;

		/// <summary>
		/// Leaves touchManager null, so TouchManager must be set before touches arrive or
		/// touchCount and touches are read.
		/// </summary>
		public TouchDevice():base()
		{

		}
		
		public TouchDevice(string deviceName, string deviceId):base(deviceName,deviceId)
		{
			TouchManager=new DefaultTouchManager();
		}
		
		
        public void SendMessage(string method)
        {
            SendMessage(method, null, null);
        }
 

        public void SendMessage(string method, params object[] paramsList)
        {
            SendMessage(method, null, paramsList);
        }

        public void SendMessage(string method, Responder responder, params object[] paramsList)
        {

            // Sends only when connected, as an invocation on the message channel.
            if (connectionState == ConnectionState.CONNECTED)
            {
                messageChannel.Call(method, responder, paramsList);
            }
        }
		/// <summary>
		/// With a null address no channel is created, the message channel included, so
		/// messageChannel stays null.
		/// </summary>
		public override void CreateChannels (BMAddress remoteAddress)
		{
			if(remoteAddress!=null)
			{
				base.CreateChannels (remoteAddress);
				CreateAccelerationChannel(remoteAddress);
				CreateTouchChannel(remoteAddress);
			}
		}
		
		protected void CreateAccelerationChannel(BMAddress remoteAddress){
			AccelerationChannel accChannel=new AccelerationChannel(ACCELERATION_CHANNEL);
			accChannel.AccelerationReceived+=new AccelerationReceivedEventHandler(AccelerationReceived);
			AddChannel(accChannel);
		}
		
		protected void CreateTouchChannel(BMAddress remoteAddress){
			TouchConnection connection=new TouchConnection(TOUCH_CHANNEL);
			connection.TouchReceived+=new TouchReceivedEventHandler(TouchReceived);
			AddChannel(connection);
		}
		
		public void AccelerationReceived(Object sender, AccelerationChangedEventArgs e){
			// Stored without taking a lock, unlike touch data.
			M_acceleration=e.AccelerationState.ToVector3();
			if(AccelerationChanged!=null){
				AccelerationChanged(this,e);
			}
		}
		
		public void TouchReceived(Object sender, TouchChangedEventArgs e){
			// Only the swap of the touch array is locked; TouchChanged is raised after the lock is
			// released.
			lock(touchLocker){
				touchManager.touches=e.TouchSet.Touches;
			}
			if (TouchChanged!=null){
				TouchChanged(this,e);
			}
		}

		#region Getters and Setters

		public UnityEngine.Vector3 acceleration{
			get{
				return M_acceleration;
			}
		}
		/// <summary>
		/// Returns 0 while the manager's touches is null, before any touch set has been received.
		/// </summary>
		public int touchCount{
			get{
				lock(touchLocker){
					if(touchManager.touches ==null)
						return 0;
					else
						return touchManager.touches.Length;
				}
			}
		}
		
		public TouchState[] touches{
			get{
				lock(touchLocker)
				{		
					return touchManager.touches;
				}
			}
		}
		public ITouchManager TouchManager{
			get{lock(touchLocker){return touchManager;}}
			set{lock(touchLocker){
					touchManager=value;
				}
			}
		}
		/// <summary>
		/// Write-only, passed straight to the message channel, which exists only after
		/// CreateChannels ran with a non-null address.
		/// </summary>
		public Object Client{
			set{messageChannel.Client=value;}
		}
	
		#endregion
	}
}
