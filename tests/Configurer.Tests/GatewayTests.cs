/*
 * Checks how raw sniffer packets become rows of the sniffer table and how routing records and
 * route fields are written, read back and validated. The helpers Rtu and Packet build a packet's
 * bytes. SnifferNoteGenerator turns those bytes into a note whose interface, protocol, type,
 * length, state and information fields are compared with localized resource strings.
 * SnifferPacketFactory is tested on service packets and on rejected input.
 * RoutingTableRecordFactory is tested on a round trip through the record's semicolon-separated
 * text, and a UARTMasterRoute is tested on its error flags and on the next addresses
 * AddressesGenerator suggests.
 */
using System;
using System.Linq;
using Adjustment.ModbusConfigurations.Frames;
using CommonMxCommunication.DeviceStructs.Gateway;
using CommonMxCommunication.DeviceStructs.Sniffer;
using CommonMxCommunication.Factories.Gateway;
using CommonMxCommunication.Factories.Sniffer;
using FenleLix.GatewayModel;
using FenleLix.Localization.Properties;
using Modbus.Utility;
using Xunit;

namespace Configurer.Tests
{
    /// <summary>
    /// The gateway's sniffer packets as the sniffer window reads them into its table, and its
    /// routing records as the gateway window writes and reads them.
    /// </summary>
    public class GatewayTests
    {
        /// <summary>
        /// Appends the two CRC bytes from ModbusUtility.CalculateCrc to the frame, so a six-byte
        /// request becomes an eight-byte RTU frame.
        /// </summary>
        private static byte[] Rtu(params byte[] frame) => frame.Concat(ModbusUtility.CalculateCrc(frame)).ToArray();

        /// <summary>
        /// Builds the packet bytes of a request or a response; any type other than
        /// InitialRequestFromSource gives a ReceiverResponseSnifferPacket. The slave ids (1 in, 7
        /// out) and the system time of 1500 are the same for every packet.
        /// </summary>
        private static byte[] Packet(SnifferPacketType type, uint maskIn, uint maskOut, byte protocolIn, byte protocolOut, byte errorCode, byte[] frame)
        {
            var packet = type == SnifferPacketType.InitialRequestFromSource
                ? (SnifferPacketWithModbusData) new InitialRequestFromSourceSnifferPacket()
                : new ReceiverResponseSnifferPacket();
            packet.SnifferRouteNote = new SnifferRouteNote { MaskAddressIn = maskIn, MaskAddressOut = maskOut, SlaveIdIn = 1, SlaveIdOut = 7, ProtocolIn = protocolIn, ProtocolOut = protocolOut };
            packet.ErrorCode = errorCode;
            packet.SystemTime = 1500;
            packet.ModbusFrameRawData = frame;
            return packet.GetBytes();
        }

        [Fact]
        public void SnifferTableRowShowsTheRouteProtocolAndTheDecodedRequest()
        {
            // Read holding registers 0x0010..0x0011 of slave 7, caught as an RS-485 master (mask 64)
            // sent it in RTU, going on to the Ethernet slave 192.168.0.20 as Modbus TCP (PDU).
            var bytes = Packet(SnifferPacketType.InitialRequestFromSource, 64, 0xC0A80014, 2, 3, 0, Rtu(7, 3, 0, 0x10, 0, 2));
            // The UInt16 read at offset 2 must equal the whole packet's byte count.
            Assert.Equal(bytes.Length, BitConverter.ToUInt16(bytes, 2));

            // The note is built from offset 0 of the packet bytes.
            var note = SnifferNoteGenerator.CreateSnifferPacketNote(bytes, 0, true);

            Assert.Equal(Resources.UniversalGateway_Rs485 + ": " + Resources.Master, note.SourceInterface);
            Assert.Equal(Resources.UniversalGateway_Ethernet + ": 192.168.0.20", note.ReceiverInterface);
            Assert.Equal(Resources.ModbusRtu + " -> " + Resources.ModbusPdu, note.Protocol);
            Assert.Equal(Resources.Sniffer_Request, note.MessageType);
            // Six request bytes plus two CRC bytes give 8.
            Assert.Equal(8, note.MessageLength);
            Assert.Equal(SnifferNoteState.Normal, note.State);
            Assert.Equal(Adjustment.ModbusConfigurations.DeviceStructs.ModbusFunctionNameStringCollection.Strings[3], note.Information);
            // The description is built from the note's ModbusFrame. Register address 0x0010 is 16
            // and the register count is 2, each shown in hex and in decimal.
            var description = SnifferDescriptionGetter.GetDescription(MessageType.Request, note.ModbusFrame);
            Assert.Contains(Resources.Sniffer_RegisterAddress + "0x0010 (16)", description);
            Assert.Contains(Resources.Sniffer_RegistersCount + "0x0002 (2)", description);
            Assert.Contains(Resources.Sniffer_CRC, description);
        }

        [Fact]
        public void GatewayErrorsBadFramesAndServicePacketsAreToldApart()
        {
            // The response frame is slave 7, function 3, byte count 2, value 0x0005 and its CRC.
            // The Loop error code alone puts the note in the Error state, even though the frame is
            // valid.
            var refused = SnifferNoteGenerator.CreateSnifferPacketNote(
                Packet(SnifferPacketType.ReceiverResponse, 64, 64, 2, 2, (byte) SnifferPacketErrorCode.Loop, Rtu(7, 3, 2, 0, 5)), 1);
            Assert.Equal(SnifferNoteState.Error, refused.State);
            Assert.Equal(Resources.Sniffer_ErrorCode + SnifferPacketErrorCode.Loop, refused.Information);
            Assert.Equal(Resources.Sniffer_Response, refused.MessageType);
            // A response runs back along the route: RS-485 in, read as the slave's side.
            Assert.Equal(Resources.UniversalGateway_Rs485 + ": " + Resources.Slave, refused.SourceInterface);

            // The two 0xFF bytes sit where the CRC belongs, so the frame is not parsed and the
            // note shows Sniffer_WasNotParsed; an input mask of 1 is shown as USB.
            var broken = SnifferNoteGenerator.CreateSnifferPacketNote(
                Packet(SnifferPacketType.InitialRequestFromSource, 1, 64, 2, 2, 0, new byte[] { 7, 3, 0, 0x10, 0, 2, 0xFF, 0xFF }), 2);
            Assert.Equal(SnifferNoteState.Error, broken.State);
            Assert.Equal(Resources.Sniffer_WasNotParsed, broken.Information);
            Assert.Equal(Resources.Usb, broken.SourceInterface);

            // Heartbeat and interception-settings packets round-trip through GetBytes and
            // DecryptPacket, and the interception mask keeps its value.
            Assert.IsType<HeartBeatSnifferPacket>(SnifferPacketFactory.DecryptPacket(new HeartBeatSnifferPacket().GetBytes()));
            Assert.Equal(0xFFu, ((InterceptionSettingsSnifferPacket) SnifferPacketFactory.DecryptPacket(
                new InterceptionSettingsSnifferPacket { InterceptionMask = 0xFF }.GetBytes())).InterceptionMask);
            // A four-byte input and a two-byte input are both rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => SnifferPacketFactory.DecryptPacket(new byte[] { 0x7E, 0, 4, 0 }));
            Assert.Throws<ArgumentException>(() => SnifferPacketFactory.DecryptPacket(new byte[] { 1, 0 }));
        }

        [Fact]
        public void RoutingRecordIsWrittenAsTextAndReadBackWithItsFields()
        {
            // HexConverter.ToHexString turns "64" into "40", which is the first field of the text.
            // The port "1F6" (502) stays hex text, and the comment contains the separator
            // character.
            var record = RoutingTableRecordFactory.Create(typeof(UARTMasterRoute), RouteInterfaceFactory.Create(HexConverter.ToHexString("64")),
                new RoutePort("0"), RouteSlaveIdFactory.Create("A"), RouteInterfaceFactory.Create("192.168.0.20"), RoutePortFactory.Create("1F6"),
                RouteSlaveIdFactory.Create("1"), RouteProtocolConversion.MODBUS_RTU_RTU_TCP, new RouteComment("boiler; room 2"), 3, false);

            var text = record.ToString();
            var read = (RoutingTableLongRecord) RoutingTableRecordFactory.Create(text, 5);

            // Inside the comment field the semicolon becomes a comma so that it does not split the
            // fields; the protocol conversion is written as 2.
            Assert.Equal("40;0;A;192.168.0.20;1F6;1;2;boiler, room 2", text);
            Assert.IsType<RouteMask>(read.InterfaceIn);
            Assert.IsType<RouteIpAddress>(read.InterfaceOut);
            Assert.IsType<RouteSlaveIdDigitValue>(read.SlaveIdIn);
            Assert.IsType<RouteSlaveIdLetterValue>(RouteSlaveIdFactory.Create("G"));
            Assert.Equal(RouteProtocolConversion.MODBUS_RTU_RTU_TCP, read.Protocol);
            // The position comes from the number passed to Create(text, 5), not from the 3 the
            // record was built with.
            Assert.Equal(5, read.Position);
            // Text with fewer fields than a long record has is rejected with FormatException.
            Assert.Throws<FormatException>(() => RoutingTableRecordFactory.Create("40;0;A", 0));
            // A string made only of NUL characters and spaces counts as empty.
            Assert.True(Helper.IsEmpty("\0\0  "));
        }

        [Fact]
        public void RouteFieldsReportWrongValuesAndANewRouteFollowsTheLastOne()
        {
            var route = new UARTMasterRoute
            {
                SlaveAddressIn = RouteSlaveIdFactory.Create("F7"),
                IpAddress = RouteInterfaceFactory.Create("192.168.0.255"),
                Port = RoutePortFactory.Create("1F6"),
                SlaveAddressOut = RouteSlaveIdFactory.Create("1")
            };
            Assert.False(route.IsError);

            // The suggested next input slave address stays F7.
            Assert.Equal("F7", AddressesGenerator.GetNextSlaveAddressIn(route));
            Assert.Equal("192.168.1.0", AddressesGenerator.GetNextIpAddress(route));

            // Port values are hex text, so "10000" needs more than 16 bits and gets an error,
            // while "1F6" is accepted. The route's IsError follows the error of any one of its
            // fields.
            route.Port.Value = "10000";
            Assert.NotEmpty(route.Port.Error);
            Assert.True(route.IsError);
            route.Port.Value = "FFFF";
            // Slave address F7 (247) is accepted and F8 (248) is not, so the route stays in error.
            route.SlaveAddressOut.Value = "F8";
            Assert.True(route.IsError);
            // An IP address with only three octets has an error.
            Assert.NotEmpty(new RouteIpAddress("192.168.0").Error);
        }
    }
}
