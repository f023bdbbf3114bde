/*
 * Carries one network message with its header: channel, sequence, timestamp, round-trip time,
 * packet type, and the sender's device type, id and name. WriteExternal and ReadExternal use one
 * field order, ending with a boolean that says whether a message object follows. CreatePacket
 * builds an outgoing packet from a type and a payload, and ToStream serialises a whole packet into
 * a new BMStream. Reliability, Received and networkDelta stay in memory and are never written.
 */
using System;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
using LitJson;

namespace ObtaNo.IO {

	public class Packet : BMExternalisable {
		private DateTime received;
		public int networkDelta = 0;

		public Packet() {
		}

		public override string ToString () {
			return channel + " " + sequence + " " + timestamp + " " + rtt + " " + packetType +
					" " + deviceType + " " + deviceId + " " + deviceName;
		}
		
		/// <summary>
		/// Fields go out in the exact order ReadExternal reads them; changing one side alone
		/// misaligns every later field. A null message writes only a false flag.
		/// </summary>
		public void WriteExternal (BMStream output) {
			output.WriteInt(channel);
			output.WriteInt(sequence);
			output.WriteDouble(timestamp);
			output.WriteDouble(rtt);
			output.WriteInt ((int) packetType);
			output.WriteInt ((int) deviceType);
			output.WriteUTF(deviceId);
			output.WriteUTF(deviceName);
			if (message != null) {
				output.WriteBoolean(true);
				output.WriteObject(message);
			} else {
				output.WriteBoolean(false);
			}
		}

		/// <summary>
		/// When the flag is false no object is read and message keeps its current value.
		/// </summary>
		public void ReadExternal (BMStream input) {
			bool LOG = false;

			channel = input.ReadInt();
			sequence = input.ReadInt();
			timestamp = input.ReadDouble();
			rtt = input.ReadDouble();
			packetType = (PacketType) input.ReadInt();
			deviceType = (DeviceType) input.ReadInt();
			deviceId = input.ReadUTF();
			deviceName = input.ReadUTF();
			bool hasMessage = input.ReadBoolean();

			if (LOG) log.Debug("read channel"+channel);
			if (LOG) log.Debug("read sequence"+sequence);
			if (LOG) log.Debug("read time"+timestamp);
			if (LOG) log.Debug("read rtt"+rtt);
			if (LOG) log.Debug("read packettype"+packetType);
			if (LOG) log.Debug("read type: {0}", deviceType);
			if (LOG) log.Debug("read id: {0}", deviceId);
			if (LOG) log.Debug("read name: {0}", deviceName);
			if (LOG) log.Debug("should read the packet message {0}", hasMessage);

			if (hasMessage) {
				message = input.ReadObject(false);
				if (LOG) log.Debug("read Message: {0}", message);
			}

			if (LOG) log.Debug("---------------------------");
		}
		
		/// <summary>
		/// The returned stream holds this packet as a single object written with WriteObject.
		/// </summary>
		public BMStream ToStream () {
			BMStream stream = new BMStream();
			stream.WriteObject (this);
			return stream;
		}
		
		
		
		/// <summary>
		/// Sets only type and payload; channel, sequence, timestamp and the device fields keep
		/// their initial values until the caller fills them.
		/// </summary>
		public static Packet CreatePacket (PacketType packetType, BMExternalisable message) {
			Packet packet = new Packet ();
			packet.packetType = packetType;
			packet.message = message;
			return packet;
		}
		
		private string deviceId = "";
		private int channel;
		private int sequence;
		private double timestamp;
		private double rtt;
		private PacketType packetType; 
		
		private DeviceType deviceType;
		private string deviceName;
		private object message;
		
		///
		/// Which channel this packet is sent on.
		/// 
		
		public int Channel {
			get { return channel; }
			set { channel = value; }
		}
		///
		/// Which sequence of the packets sent on this connection
		/// 
		public int Sequence {
			get { return sequence; }
			set { sequence = value; }
		}

		/// Type of packet describing how this packet should be handled
		public PacketType PacketType {
			get { return packetType; }
			set { packetType = value; }
		}
		
		public DeviceType DeviceType {
			get { return deviceType; }
			set { deviceType = value; }
		}
		
		public string DeviceId {
			get { return deviceId; }
			set { deviceId = value; }
		}
		
		public string DeviceName {
			get { return deviceName; }
			set { deviceName = value; }
		}
		
		public object Message {
			get { return message; }
			set { message = value; }
		}

		/// <summary>
		/// Set by senders through Reliability; it is not part of the serialised form.
		/// </summary>
		private ConnectionReliability reliability;
		
		public ConnectionReliability Reliability {
			get { return reliability; }
			set { reliability = value; }
		}

		public double TimeStamp {
			get { return timestamp; }
			set { timestamp = value; }
		}

		/// <summary>
		/// Read-only: only ReadExternal assigns rtt, so a packet built locally reports 0.
		/// </summary>
		public double RTT {
			get { return rtt; }
		}

		/// <summary>
		/// Set from outside through this property; it is not serialised.
		/// </summary>
		public DateTime Received {
			get { return received; }
			set { received=value; }
		}

		private static ILogger log = LoggerFactory.GetLogger("Packet");
	}
}
