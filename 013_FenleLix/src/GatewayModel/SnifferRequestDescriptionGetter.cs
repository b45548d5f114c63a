/*
 * Builds the multi-line text that describes a Modbus request frame in the sniffer view. Slave id
 * and function name come first, then lines chosen by the message type, then a CRC or LRC line for
 * RTU or ASCII frames. Each line is a localized label followed by its value, and every line except
 * the checksum ends in a newline. modbusFrame and its ModbusMessage are dereferenced at once, so
 * neither may be null.
 */
using Modbus.Message;
using Adjustment.ModbusConfigurations.DeviceStructs;
using Adjustment.ModbusConfigurations.Frames;
using Adjustment.ModbusConfigurations.Interfaces;
using FenleLix.Localization.Properties;
using System;
using System.Linq;

namespace FenleLix.GatewayModel
{
    public static class SnifferRequestDescriptionGetter
    {
        /// <summary>
        /// Prefix put before each data byte when values are listed.
        /// </summary>
        private const string Hex = "0x";
        /// <summary>
        /// Takes the frame rather than the bare message because the checksum is held on the frame
        /// type.
        /// </summary>
        public static string GetDescription(IModbusFrame modbusFrame)
        {
            var returnValue = string.Empty;
            returnValue += Resources.Sniffer_SlaveId + SnifferDescriptionFormatter.GetHexDecFormedString(modbusFrame.ModbusMessage.SlaveAddress)
                              + Environment.NewLine;
            // The function name is read by indexing Strings with the function code byte, and
            // nothing checks that the code is present.
            returnValue += Resources.Sniffer_FunctionCode + ModbusFunctionNameStringCollection.Strings[(byte)modbusFrame.ModbusMessage.FunctionCode]
                              + Environment.NewLine;

            // Any other message type adds nothing here, which leaves only the slave id, function
            // name and checksum.
            switch (modbusFrame.ModbusMessage)
            {
                // Read requests show the start address and the number of points asked for, but no
                // data.
                case ReadCoilsInputsRequest messageReadCoilInputsRequest:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_RegistersCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageReadCoilInputsRequest.NumberOfPoints) + Environment.NewLine;
                    break;

                case ReadHoldingInputRegistersRequest messageReadHoldingInputRegistersRequest:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_RegistersCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageReadHoldingInputRegistersRequest.NumberOfPoints)
                                   + Environment.NewLine;
                    break;

                // Single writes show the address and the value bytes, with no count line.
                case WriteSingleCoilRequestResponse messageWriteSingleCoilRequestResponse:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    // Each byte becomes 0x plus two uppercase hex digits and a space, so the bytes
                    // FF 00 give "0xFF 0x00 " with a trailing space.
                    returnValue += Resources.Sniffer_Value + messageWriteSingleCoilRequestResponse.Data.NetworkBytes.Aggregate(string.Empty, (current, currentByte) => current + Hex + currentByte.ToString("X2") + " ")
                                   + Environment.NewLine;
                    break;

                case WriteSingleRegisterRequestResponse messageWriteSingleRegisterRequestResponse:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_Value + messageWriteSingleRegisterRequestResponse.Data.NetworkBytes.Aggregate(string.Empty, (current, currentByte) => current + Hex + currentByte.ToString("X2") + " ")
                                   + Environment.NewLine;
                    break;

                // Multiple writes add both the point count and the byte count before the value
                // bytes.
                case WriteMultipleCoilsRequest messageWriteMultipleCoilsRequest:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_RegistersCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageWriteMultipleCoilsRequest.NumberOfPoints) + Environment.NewLine;
                    returnValue += Resources.Sniffer_BytesCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageWriteMultipleCoilsRequest.ByteCount) + Environment.NewLine;
                    returnValue += Resources.Sniffer_Value + messageWriteMultipleCoilsRequest.Data.NetworkBytes.Aggregate(string.Empty, (current, currentByte) =>
                                       current + Hex + currentByte.ToString("X2") + " ")
                                   + Environment.NewLine;
                    break;

                case WriteMultipleRegistersRequest messageWriteMultipleRegistersRequest:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_RegistersCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageWriteMultipleRegistersRequest.NumberOfPoints) + Environment.NewLine;
                    returnValue += Resources.Sniffer_BytesCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageWriteMultipleRegistersRequest.ByteCount) + Environment.NewLine;
                    returnValue += Resources.Sniffer_Value + messageWriteMultipleRegistersRequest.Data.NetworkBytes.Aggregate(string.Empty, (current, currentByte)
                                        => current + Hex + currentByte.ToString("X2") + " ")
                                   + Environment.NewLine;
                    break;
            }

            // The checksum line has no trailing newline, so it stays the last line; frames that
            // are neither RTU nor ASCII end after the message fields.
            if (modbusFrame is ModbusRtu modbusRtuFrame)
                returnValue += Resources.Sniffer_CRC + SnifferDescriptionFormatter.GetHexDecFormedString(modbusRtuFrame.Crc);


            if (modbusFrame is ModbusAscii modbusAsciiFrame)
                returnValue += Resources.Sniffer_LRC + SnifferDescriptionFormatter.GetHexDecFormedString(modbusAsciiFrame.Lrc);

            return returnValue;
        }
    }
}
