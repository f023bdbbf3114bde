/*
 * Specializes TouchDevice for the iPhone device type. Both constructors run Init after the base
 * constructor, and the two commands send fixed message strings through the inherited SendMessage.
 */
using System;
using ObtaNo.Util.Logging;
using ObtaNo.IO;

namespace ObtaNo.Devices
{
    public class iPhone : TouchDevice
    {
        private static String VIBRATE_MESSAGE = "vibrate";
        private static String SYSTEM_SOUND_MESSAGE = "playSystemSound";

        public iPhone()
            : base()
        {
            Init();
        }

        public iPhone(String deviceName, String deviceId) : 
                    base(deviceName, deviceId)
        {
            Init();
        }

        /// <summary>
        /// Virtual, so an override replaces all three setup steps, including the
        /// iPhoneRefStorage.init call, unless it calls this version.
        /// </summary>
        protected virtual void Init() 
        {
            logger = LoggerFactory.GetLogger("iPhone");
            deviceType = DeviceType.iPhone;
            iPhoneRefStorage.init();
        }
        
        public void Vibrate() 
        {
            SendMessage(VIBRATE_MESSAGE);
        }

        public void PlaySystemSound() 
        {
            SendMessage(SYSTEM_SOUND_MESSAGE);
        }
    }
}
