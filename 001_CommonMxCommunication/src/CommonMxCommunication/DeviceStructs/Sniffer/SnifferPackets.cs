using System;
using System.Linq;
using Adjustment.ModbusConfigurations.Frames;
using Adjustment.ModbusConfigurations.Interfaces;
using Configurer.CommonObjects.GatewayClasses;

namespace CommonMxCommunication.DeviceStructs.Sniffer
{
    /// <summary>
    /// Kind of a sniffer packet: the first byte of its four-byte header.
    /// </summary>
    public enum SnifferPacketType : byte
    {
        HeartBeat = 0x01,
        InterceptionSettings = 0x02,
        StopExchange = 0x03,
        InitialRequestFromSource = 0x10,
        ReceiverResponse = 0x11
    }

    /// <summary>
    /// Gateway's verdict on an intercepted packet.
    /// </summary>
    public enum SnifferPacketErrorCode : byte
    {
        NoError = 0,
        Blocking = 1,
        Loop = 2,
        MaskOut = 3,
        PacketSentPreviously = 4,
        InvalidProtocol = 5,
        RequestQueueOverflow = 6,
        ReceivingRequestProcessing = 7
    }

    /// <summary>
    /// Header of every sniffer packet: type, a reserved byte and the whole packet length
    /// (header included) as a little-endian UInt16.
    /// </summary>
    public class SnifferHeaderPacket : ISnifferHeaderPacket
    {
        public const int Size = 4;

        public SnifferHeaderPacket(SnifferPacketType type, ushort length)
        {
            Type = type;
            Length = length;
        }

        public SnifferPacketType Type { get; }

        public ushort Length { get; }

        public byte[] GetBytes()
        {
            return new[] { (byte)Type, (byte)0 }.Concat(BitConverter.GetBytes(Length)).ToArray();
        }
    }

    /// <summary>
    /// Packet whose body follows the header; subclasses give the type and the body.
    /// </summary>
    public abstract class SnifferPacket : ISnifferPacket
    {
        protected abstract SnifferPacketType Type { get; }

        protected virtual byte[] GetBody()
        {
            return new byte[0];
        }

        public ISnifferHeaderPacket Header => new SnifferHeaderPacket(Type, (ushort)(SnifferHeaderPacket.Size + GetBody().Length));

        public byte[] GetBytes()
        {
            return Header.GetBytes().Concat(GetBody()).ToArray();
        }
    }

    public class HeartBeatSnifferPacket : SnifferPacket
    {
        protected override SnifferPacketType Type => SnifferPacketType.HeartBeat;
    }

    public class StopExchangeSnifferPacket : SnifferPacket
    {
        protected override SnifferPacketType Type => SnifferPacketType.StopExchange;
    }

    /// <summary>
    /// Starts the interception; InterceptionMask selects the interfaces whose traffic is sent back.
    /// </summary>
    public class InterceptionSettingsSnifferPacket : SnifferPacket
    {
        public uint InterceptionMask { get; set; }

        protected override SnifferPacketType Type => SnifferPacketType.InterceptionSettings;

        protected override byte[] GetBody()
        {
            return BitConverter.GetBytes(InterceptionMask);
        }
    }

    /// <summary>
    /// Route a packet took through the gateway: interface masks (or IPv4 addresses, big-endian in
    /// the uint), slave ids and protocols (1 ASCII, 2 RTU, 3 PDU) on both sides.
    /// </summary>
    public class SnifferRouteNote
    {
        public const int Size = 12;

        public uint MaskAddressIn { get; set; }
        public uint MaskAddressOut { get; set; }
        public byte SlaveIdIn { get; set; }
        public byte SlaveIdOut { get; set; }
        public byte ProtocolIn { get; set; }
        public byte ProtocolOut { get; set; }

        public static SnifferRouteNote Read(byte[] data, int offset)
        {
            return new SnifferRouteNote
            {
                MaskAddressIn = BitConverter.ToUInt32(data, offset),
                MaskAddressOut = BitConverter.ToUInt32(data, offset + 4),
                SlaveIdIn = data[offset + 8],
                SlaveIdOut = data[offset + 9],
                ProtocolIn = data[offset + 10],
                ProtocolOut = data[offset + 11]
            };
        }

        public byte[] GetBytes()
        {
            return BitConverter.GetBytes(MaskAddressIn).Concat(BitConverter.GetBytes(MaskAddressOut))
                .Concat(new[] { SlaveIdIn, SlaveIdOut, ProtocolIn, ProtocolOut }).ToArray();
        }
    }

    /// <summary>
    /// Intercepted Modbus exchange. Body: route note, error code (1 byte), device time in ms
    /// (UInt32), then the Modbus frame as it went on the line.
    /// </summary>
    public abstract class SnifferPacketWithModbusData : SnifferPacket
    {
        private const int DataOffset = SnifferHeaderPacket.Size + SnifferRouteNote.Size + 5;

        protected SnifferPacketWithModbusData()
        {
            SnifferRouteNote = new SnifferRouteNote();
            ModbusFrameRawData = new byte[0];
        }

        protected SnifferPacketWithModbusData(byte[] packet)
        {
            SnifferRouteNote = SnifferRouteNote.Read(packet, SnifferHeaderPacket.Size);
            ErrorCode = packet[SnifferHeaderPacket.Size + SnifferRouteNote.Size];
            SystemTime = BitConverter.ToUInt32(packet, SnifferHeaderPacket.Size + SnifferRouteNote.Size + 1);
            ModbusFrameRawData = packet.Skip(DataOffset).ToArray();
            ModbusFrame = CreateFrame(ModbusFrameRawData);
        }

        public SnifferRouteNote SnifferRouteNote { get; set; }

        public byte ErrorCode { get; set; }

        public uint SystemTime { get; set; }

        public byte[] ModbusFrameRawData { get; set; }

        public IModbusFrame ModbusFrame { get; protected set; }

        protected abstract MessageType MessageType { get; }

        /// <summary>
        /// Protocol the frame was carried in on the line it was caught on.
        /// </summary>
        protected abstract byte FrameProtocol { get; }

        private IModbusFrame CreateFrame(byte[] rawData)
        {
            switch (FrameProtocol)
            {
                case 1: return new ModbusAscii(rawData, MessageType);
                case 2: return new ModbusRtu(rawData, MessageType);
                default: return null;
            }
        }

        protected override byte[] GetBody()
        {
            return SnifferRouteNote.GetBytes().Concat(new[] { ErrorCode }).Concat(BitConverter.GetBytes(SystemTime))
                .Concat(ModbusFrameRawData).ToArray();
        }

        public static bool HasMinimalLength(byte[] packet)
        {
            return packet.Length >= DataOffset;
        }
    }

    public class InitialRequestFromSourceSnifferPacket : SnifferPacketWithModbusData
    {
        public InitialRequestFromSourceSnifferPacket()
        {
        }

        public InitialRequestFromSourceSnifferPacket(byte[] packet) : base(packet)
        {
        }

        protected override SnifferPacketType Type => SnifferPacketType.InitialRequestFromSource;
        protected override MessageType MessageType => MessageType.Request;
        protected override byte FrameProtocol => SnifferRouteNote.ProtocolIn;
    }

    public class ReceiverResponseSnifferPacket : SnifferPacketWithModbusData
    {
        public ReceiverResponseSnifferPacket()
        {
        }

        public ReceiverResponseSnifferPacket(byte[] packet) : base(packet)
        {
        }

        protected override SnifferPacketType Type => SnifferPacketType.ReceiverResponse;
        protected override MessageType MessageType => MessageType.Response;
        protected override byte FrameProtocol => SnifferRouteNote.ProtocolOut;
    }
}
