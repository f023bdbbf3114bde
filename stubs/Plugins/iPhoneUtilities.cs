// Stand-in for iPhoneUtilities, the native iOS alert plugin (only iOS builds reach it): an alert is only logged.
using UnityEngine;

public enum iPhoneAlertType { ResetGame }

public enum ALERT_TYPE { NEW_GUI_RATE_US }

public class iPhoneUtilities
{
	private static iPhoneUtilities singleton;

	public static iPhoneUtilities Singleton
	{
		get
		{
			if (singleton == null)
				singleton = new iPhoneUtilities();
			return singleton;
		}
	}

	public void ShowAlertOfType(iPhoneAlertType type)
	{
		Debug.Log("iPhone alert " + type);
	}

	public void ShowAlertOfType(ALERT_TYPE type)
	{
		Debug.Log("iPhone alert " + type);
	}
}
