/*
 * Builds the multi-line text that describes a Modbus response frame in the sniffer view, in the
 * same layout as the request description: slave id and function name, then lines chosen by the
 * message type, then a CRC or LRC line for RTU or ASCII frames. What each type shows differs from
 * its request: read responses list the returned bytes, while multiple-write responses show only
 * the address and count. The frame and its message must both be non-null.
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
    public static class SnifferResponseDescriptionGetter
    {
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
            // The function code byte indexes Strings directly, and nothing checks that the code is
            // present.
            returnValue += Resources.Sniffer_FunctionCode + ModbusFunctionNameStringCollection.Strings[(byte)modbusFrame.ModbusMessage.FunctionCode]
                              + Environment.NewLine;

            // Any other message type matches no case and adds no lines here.
            switch (modbusFrame.ModbusMessage)
            {
                // Read responses carry no address, so only the byte count and the returned bytes
                // are shown.
                case ReadHoldingInputRegistersResponse messageReadHoldingInputRegistersResponse:
                    returnValue += Resources.Sniffer_BytesCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageReadHoldingInputRegistersResponse.ByteCount)
                                   + Environment.NewLine;
                    // Bytes are listed as 0x plus two uppercase hex digits and a space, so the two
                    // bytes 01 2C give "0x01 0x2C ".
                    returnValue += Resources.Sniffer_Value + messageReadHoldingInputRegistersResponse.Data.NetworkBytes.Aggregate(string.Empty, (current, currentByte)
                                           => current + Hex + currentByte.ToString("X2") + " ")
                                   + Environment.NewLine;
                    break;
                case ReadCoilsInputsResponse messageReadCoilsInputsResponse:
                    returnValue += Resources.Sniffer_BytesCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageReadCoilsInputsResponse.ByteCount)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_Value + messageReadCoilsInputsResponse.Data.NetworkBytes.Aggregate(string.Empty, (current, currentByte)
                                           => current + Hex + currentByte.ToString("X2") + " ")
                                   + Environment.NewLine;
                    break;
                // This type is also matched by the request description, so a single write and its
                // response produce the same address and value lines.
                case WriteSingleCoilRequestResponse messageWriteSingleCoilRequestResponse:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_Value + messageWriteSingleCoilRequestResponse.Data.NetworkBytes.Aggregate(string.Empty, (current,
                                                                   currentByte)
                                           => current + Hex + currentByte.ToString("X2") + " ")
                                   + Environment.NewLine;
                    break;

                case WriteSingleRegisterRequestResponse messageWriteSingleRegisterRequestResponse:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_Value + messageWriteSingleRegisterRequestResponse.Data.NetworkBytes.Aggregate(string.Empty, (current, currentByte)
                                           => current + Hex + currentByte.ToString("X2") + " ")
                                   + Environment.NewLine;
                    break;

                // Multiple-write responses show the address and point count but no byte count or
                // values.
                case WriteMultipleCoilsResponse messageWriteMultipleCoilsResponse:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_RegistersCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageWriteMultipleCoilsResponse.NumberOfPoints) + Environment.NewLine;
                    break;


                case WriteMultipleRegistersResponse messageWriteMultipleRegistersResponse:
                    returnValue += Resources.Sniffer_RegisterAddress + SnifferDescriptionAddressGetter.GetStartAddress(modbusFrame.ModbusMessage)
                                   + Environment.NewLine;
                    returnValue += Resources.Sniffer_RegistersCount + SnifferDescriptionFormatter.GetHexDecFormedString(messageWriteMultipleRegistersResponse.NumberOfPoints) + Environment.NewLine;
                    break;
            }

            // The checksum line comes last and has no newline; frames other than RTU and ASCII end
            // after the message fields.
            if (modbusFrame is ModbusRtu modbusRtuFrame)
                returnValue += Resources.Sniffer_CRC + SnifferDescriptionFormatter.GetHexDecFormedString(modbusRtuFrame.Crc);


            if (modbusFrame is ModbusAscii modbusAsciiFrame)
                returnValue += Resources.Sniffer_LRC + SnifferDescriptionFormatter.GetHexDecFormedString(modbusAsciiFrame.Lrc);


            return returnValue;
        }
    }
}
