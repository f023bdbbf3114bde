/*
 * Represents an Android touch device. Both constructors run Init to set its own logger and
 * DeviceType, and Vibrate and PlaySystemSound send fixed message names through the inherited
 * SendMessage, which drops them unless the device is connected.
 */
using System;
using ObtaNo;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
namespace ObtaNo.Devices
{
    public class Android : TouchDevice
    {
		private static String VIBRATE_MESSAGE="vibrate";
		private static String SYSTEM_SOUND_MESSAGE="playSystemSound";

        public Android():base()
        {
            Init();
        }

        public Android(string deviceName, string deviceId):base(deviceName, deviceId)
        {
            Init();
        }
		protected virtual void Init()
		{
            logger=LoggerFactory.GetLogger("Android");
			deviceType = DeviceType.Android;
		}
		
		public void Vibrate(){
			SendMessage(VIBRATE_MESSAGE);
		}
		
		public void PlaySystemSound(){
			SendMessage(SYSTEM_SOUND_MESSAGE);
		}
		

        
    }
}
