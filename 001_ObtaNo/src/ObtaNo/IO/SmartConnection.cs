using System.Net.Sockets;
using ObtaNo.Discovery;

namespace ObtaNo.IO
{
	/// <summary>
	/// The game's connection to its phones: the single BroadcastNetConnection of the game, with its
	/// failures raised as ServerError.
	/// </summary>
	public class SmartConnection : UDPNetConnection
	{
		private static SmartConnection instance;

		private DeviceManager deviceManager;

		public static new SmartConnection GetInstance()
		{
			if (instance == null)
			{
				instance = new SmartConnection();
			}
			return instance;
		}

		/// <summary>
		/// Joins the connection to the device manager, whose kills (the alive timers') it carries out:
		/// the device leaves the store and DISCONNECTED is raised. The constructor has bound the
		/// socket phones are reached on; if it could not take its port, a FATAL_ERROR is raised and
		/// false returned.
		/// </summary>
		public bool EstablishConnection()
		{
			if (!((Socket)deviceSocket).IsBound)
			{
				OnServerError(new ObtaNoException(ObtaNoException.FATAL_ERROR, "Could not bind the connection's socket to port " + NetInterface.CURRENT_RECEIVE_PORT));
				return false;
			}
			if (deviceManager == null)
			{
				deviceManager = DeviceManager.GetInstance();
				deviceManager.DeviceKilled += KillDevice;
			}
			return true;
		}

		public override void Dispose()
		{
			if (deviceManager != null)
			{
				deviceManager.DeviceKilled -= KillDevice;
			}
			base.Dispose();
			instance = null;
		}
	}
}
