/*
 * Data contracts holding adjustment parameters: a protocol name, a culture string and one
 * communication settings object, which is either serial or TCP. Because Communication is declared
 * as the interface, a data contract serializer cannot work out its concrete class by itself.
 */
using System;
using System.Runtime.Serialization;

namespace CalibrationUtilityTool.Interaction
{
	[DataContract]
	public class AdjustmentParametersInfo
	{
		[DataMember]
		public string ProtocolName { get; set; }

		[DataMember]
		public ICommunicationSettings Communication { get; set; }

		[DataMember]
		public string Culture { get; set; }

		/// <summary>
		/// Returns a new array on every read. Passing it to the serializer as known types lets the
		/// serial or TCP class behind Communication round-trip.
		/// </summary>
		public static Type[] KnownType
		{
			get
			{
				return
					new Type[]
						{
							typeof (AdjustmentParametersInfo),
							typeof (SerialCommunicationSettings),
							typeof (TcpCommunicationSettings),
						};
			}
		}
	}

	[DataContract]
	public class SerialCommunicationSettings : ICommunicationSettings
	{
		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public string Address { get; set; }

		[DataMember]
		public int BaudRate { get; set; }

		[DataMember]
		public int DataBits { get; set; }

		[DataMember]
		public System.IO.Ports.Parity Parity { get; set; }

		[DataMember]
		public System.IO.Ports.StopBits StopBits { get; set; }

		[DataMember]
		public string Port { get; set; }
	}

	[DataContract]
	public class TcpCommunicationSettings : ICommunicationSettings
	{
		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public string IpAddress { get; set; }

		[DataMember]
		public string IpPort { get; set; }
	}
}
