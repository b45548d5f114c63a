/*
 * Builds the sniffer table's rows and the text around them. SnifferNoteGenerator decrypts a raw
 * gateway packet and fills every column through the sniffer getters, and adds a warning row for
 * reconnects. Information comes from the packet's error code, else from the Modbus function. The
 * copier puts one row on the clipboard; the description getter and formatters give the detail text
 * from the stored Modbus frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Adjustment.ModbusConfigurations.DeviceStructs;
using Adjustment.ModbusConfigurations.Frames;
using Adjustment.ModbusConfigurations.Interfaces;
using CommonMxCommunication.DeviceStructs.Sniffer;
using CommonMxCommunication.Factories.Sniffer;
using FenleLix.Localization.Properties;
using Modbus.Message;

namespace FenleLix.GatewayModel
{
    /// <summary>
    /// One row of the sniffer table.
    /// </summary>
    public class SnifferNote
    {
        /// <summary>
        /// Running number supplied by the caller; nothing here increments it.
        /// </summary>
        public int Index { get; set; }
        public string Time { get; set; }
        public string SourceInterface { get; set; }
        public string ReceiverInterface { get; set; }
        public string Protocol { get; set; }
        /// <summary>
        /// Length of the extracted raw data, not of the whole packet.
        /// </summary>
        public int MessageLength { get; set; }
        public string MessageType { get; set; }
        public string Information { get; set; }
        /// <summary>
        /// Raw bytes and the parsed frame are kept with the row so that detail text can be built
        /// from them later.
        /// </summary>
        public byte[] RawData { get; set; }
        public IModbusFrame ModbusFrame { get; set; }
        public SnifferNoteState State { get; set; }
    }

    /// <summary>
    /// Makes table rows from packets received from the gateway and from connection events.
    /// </summary>
    public static class SnifferNoteGenerator
    {
        /// <summary>
        /// One warning row, returned as a sequence, marking a lost connection and a reconnect; it
        /// has no interfaces, protocol or length.
        /// </summary>
        public static IEnumerable<SnifferNote> CreateServiceNotes(int counter)
        {
            return new List<SnifferNote>
            {
                new SnifferNote
                {
                    // Local time in 24-hour form with milliseconds, e.g. 14:05:09.042.
                    Index = counter, Time = DateTime.Now.ToString("HH:mm:ss.fff"), MessageType = Resources.Sniffer_Reconnect,
                    Information = Resources.Sniffer_ConnectionError, State = SnifferNoteState.Warning
                }
            };
        }

        public static SnifferNote CreateSnifferPacketNote(byte[] packet, int counter, bool isFirst = false)
        {
            // Every column below is read from the decrypted packet, never from the raw bytes.
            var snifferPacket = SnifferPacketFactory.DecryptPacket(packet);
            var rawData = SnifferPacketRawDataGetter.GetRawData(snifferPacket);
            // Only ReceiverResponseSnifferPacket counts as a response; every other packet type is
            // labelled a request.
            var note = new SnifferNote
            {
                Index = counter,
                Time = SnifferPacketTimeGetter.GetTime(snifferPacket, isFirst),
                SourceInterface = SnifferPacketInterfaceMaskGetter.GetInterfaceIn(snifferPacket),
                ReceiverInterface = SnifferPacketInterfaceMaskGetter.GetInterfaceOut(snifferPacket),
                Protocol = SnifferPacketProtocolTypeGetter.GetProtocolType(snifferPacket),
                MessageLength = rawData.Length,
                MessageType = snifferPacket is ReceiverResponseSnifferPacket ? Resources.Sniffer_Response : Resources.Sniffer_Request,
                RawData = rawData,
                ModbusFrame = SnifferPacketModbusFrameGetter.GetModbusFrame(snifferPacket),
                State = SnifferPacketStateGetter.GetState(snifferPacket)
            };
            // Set after the initializer because it needs the frame already stored on the note; a
            // packet without Modbus data gives null here.
            note.Information = GetInformation(snifferPacket as SnifferPacketWithModbusData, note.ModbusFrame);
            return note;
        }

        private static string GetInformation(SnifferPacketWithModbusData packet, IModbusFrame frame)
        {
            // A nonzero error code wins over the frame and is printed by its enum name, or as a
            // plain number when no member matches.
            if (packet != null && packet.ErrorCode != (byte)SnifferPacketErrorCode.NoError)
                return Resources.Sniffer_ErrorCode + ((SnifferPacketErrorCode)packet.ErrorCode);
            // With no frame or no message, the row says the packet was not parsed.
            if (frame?.ModbusMessage == null)
                return Resources.Sniffer_WasNotParsed;
            // A known function code shows its name from the table; any other is shown in hex and
            // decimal, e.g. 0x2B (43).
            return ModbusFunctionNameStringCollection.Strings.TryGetValue(frame.ModbusMessage.FunctionCode, out var name)
                ? name
                : SnifferDescriptionFormatter.GetHexDecFormedString(frame.ModbusMessage.FunctionCode);
        }
    }

    /// <summary>
    /// Copies a row with its detailed description as text.
    /// </summary>
    public static class SnifferNoteCopier
    {
        public static void CopyRowToClipboard(SnifferNote note, string detailedDescription)
        {
            if (note == null)
                return;
            // Uses the same culture list separator as the CSV export; int columns are formatted by
            // ToString and null texts become empty.
            var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            var row = string.Join(separator, note.Index, note.Time, note.SourceInterface, note.ReceiverInterface, note.Protocol,
                note.MessageLength, note.MessageType, note.Information);
            // The detail text goes on the next line; WPF's Clipboard has to be called on an STA
            // thread such as the UI thread.
            System.Windows.Clipboard.SetText(row + Environment.NewLine + detailedDescription);
        }
    }

    /// <summary>
    /// Detailed text of a Modbus frame, by its direction.
    /// </summary>
    public static class SnifferDescriptionGetter
    {
        public static string GetDescription(MessageType messageType, IModbusFrame modbusFrame)
        {
            // Without a parsed message there is nothing to describe, so an error text is returned.
            if (modbusFrame?.ModbusMessage == null)
                return Resources.Sniffer_ModbusPacketParsingError;
            // Only MessageType.Request uses the request describer; any other value is described as
            // a response.
            return messageType == MessageType.Request
                ? SnifferRequestDescriptionGetter.GetDescription(modbusFrame)
                : SnifferResponseDescriptionGetter.GetDescription(modbusFrame);
        }
    }

    /// <summary>
    /// A number as hexadecimal with its decimal value: 0x0A (10).
    /// </summary>
    public static class SnifferDescriptionFormatter
    {
        /// <summary>
        /// The hex part is padded to the type's width: byte 10 gives 0x0A (10), ushort 300 gives
        /// 0x012C (300), and uint uses eight digits.
        /// </summary>
        public static string GetHexDecFormedString(byte value) => $"0x{value:X2} ({value})";

        public static string GetHexDecFormedString(ushort value) => $"0x{value:X4} ({value})";

        public static string GetHexDecFormedString(uint value) => $"0x{value:X8} ({value})";
    }

    /// <summary>
    /// Start address of the messages that carry one.
    /// </summary>
    public static class SnifferDescriptionAddressGetter
    {
        public static string GetStartAddress(IModbusMessage message)
        {
            // Messages without a start address, such as diagnostics, give an empty string.
            switch (message)
            {
                case AddressCountMessage addressCount:
                    return SnifferDescriptionFormatter.GetHexDecFormedString(addressCount.StartAddress);
                case WriteSingleCoilRequestResponse singleCoil:
                    return SnifferDescriptionFormatter.GetHexDecFormedString(singleCoil.StartAddress);
                case WriteSingleRegisterRequestResponse singleRegister:
                    return SnifferDescriptionFormatter.GetHexDecFormedString(singleRegister.StartAddress);
                default:
                    return string.Empty;
            }
        }
    }
}
