/*
 * Declares the reliability and connection-state enums, which DeviceManager checks against
 * CONNECTED and AVAILABLE. Adds delegates for flood warnings and for state changes that carry both
 * the old and new state. Defines INetConnection for connecting devices, processing packets, and
 * sending to one address or to all devices.
 */
using System;
using ObtaNo.Devices;

namespace ObtaNo.IO
{
    public enum ConnectionReliability
    {
        UNRELIABLE, RELIABLE_UNORDERED, RELIABLE_ORDERED, RELIABLE
    }

    public enum ConnectionState {
		NOT_CONNECTED,
		AVAILABLE,
		CONNECTING,
		CONNECTED,
		DISCONNECTING,
		DISCONNECTED
	}

	public delegate void FloodWarningEvent(Boolean flooding);

	public delegate void ConnectionStateEvent(INetConnection connection, BMDevice device, ConnectionState fromState, ConnectionState toState);
	public delegate void DeviceConnectionStateEvent(INetConnection connection, BMDevice device, ConnectionState fromState, ConnectionState toState);

    public interface INetConnection {
        void ConnectDevice(BMDevice device);
        void DisconnectDevice(BMDevice device);
        void ProcessPacket(Packet packet);

        void SendPacket(Packet packet, BMAddress address);
        void HandleServerError(string msg);
        void SendPacketToAllDevices(Packet packet);
    }
}
