using System;
using ObtaNo.IO;
using ObtaNo.Devices;

namespace ObtaNo
{
    /*Summary
     * Primary BMDevice interface that dictates all cross device communication
     * Any class that wants to extend another platform has to extend and implement
     * the abstract (here interface) to support BM communication
     * **/
	public interface BMDevice : IDisposable, BMExternalisable 
    {
		/// <summary>
		/// DeviceManager reads this state and moves a rediscovered device to AVAILABLE unless it is
		/// already CONNECTED.
		/// </summary>
		ConnectionState GetConnectionState();
		void UpdateConnectionState(ConnectionState state);

		NetChannel GetChannel(int channel);

		/// <summary>
		/// DeviceManager stamps DateTime.Now here whenever discovery reports the device.
		/// </summary>
		void SetAlive(DateTime alive);
		DateTime GetAlive();

        DeviceType GetDeviceType();

        string GetDeviceName();

		/// <summary>
		/// DeviceManager matches stored and discovered devices by this id.
		/// </summary>
		string GetDeviceId();

        bool GetActive();

        void SetActive(bool active);

        void SetVisible(bool visible);

        bool GetVisible();

		INetConnection GetConnection();

		void SetConnection(INetConnection connection);

		void CreateChannels(BMAddress addresss);
        
		void Send(Packet packet);

		void SendToAddress(Packet packet, BMAddress address);

        void ProcessPacket(Packet packet);

        BMAddress GetAddress();

        BMSocket GetSocket();

        void SetSocket(BMSocket socket);

        DateTime GetConnectionTime();

        void SetConnectionTime(DateTime conTime);
	}
}
