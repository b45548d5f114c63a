// Stand-in for NModbus4 (not served by a registry): builds request and response messages from
// frames (slave address, function code, data).
using System;

namespace Modbus.Message
{
    public static class ModbusMessageFactory
    {
        public static T CreateModbusMessage<T>(byte[] frame) where T : IModbusMessage, new()
        {
            var message = new T();
            message.Initialize(frame);
            return message;
        }

        public static IModbusMessage CreateModbusRequest(byte[] frame)
        {
            switch (FunctionCodeOf(frame))
            {
                case FunctionCodes.ReadCoils:
                case FunctionCodes.ReadInputs:
                    return CreateModbusMessage<ReadCoilsInputsRequest>(frame);
                case FunctionCodes.ReadHoldingRegisters:
                case FunctionCodes.ReadInputRegisters:
                    return CreateModbusMessage<ReadHoldingInputRegistersRequest>(frame);
                case FunctionCodes.WriteSingleCoil:
                    return CreateModbusMessage<WriteSingleCoilRequestResponse>(frame);
                case FunctionCodes.WriteSingleRegister:
                    return CreateModbusMessage<WriteSingleRegisterRequestResponse>(frame);
                case FunctionCodes.WriteMultipleCoils:
                    return CreateModbusMessage<WriteMultipleCoilsRequest>(frame);
                case FunctionCodes.WriteMultipleRegisters:
                    return CreateModbusMessage<WriteMultipleRegistersRequest>(frame);
                // In this stub, Diagnostics and read/write-multiple-registers requests reach this
                // branch and throw. NModbus4's request factory builds message objects for both of
                // those function codes.
                default:
                    throw new ArgumentException($"Unsupported function code {frame[1]}.", nameof(frame));
            }
        }

        public static IModbusMessage CreateModbusResponse(byte[] frame)
        {
            switch (FunctionCodeOf(frame))
            {
                case var code when code > 0x80:
                    return CreateModbusMessage<SlaveExceptionResponse>(frame);
                case FunctionCodes.ReadCoils:
                case FunctionCodes.ReadInputs:
                    return CreateModbusMessage<ReadCoilsInputsResponse>(frame);
                case FunctionCodes.ReadHoldingRegisters:
                case FunctionCodes.ReadInputRegisters:
                    return CreateModbusMessage<ReadHoldingInputRegistersResponse>(frame);
                case FunctionCodes.WriteSingleCoil:
                    return CreateModbusMessage<WriteSingleCoilRequestResponse>(frame);
                case FunctionCodes.WriteSingleRegister:
                    return CreateModbusMessage<WriteSingleRegisterRequestResponse>(frame);
                case FunctionCodes.WriteMultipleCoils:
                    return CreateModbusMessage<WriteMultipleCoilsResponse>(frame);
                case FunctionCodes.WriteMultipleRegisters:
                    return CreateModbusMessage<WriteMultipleRegistersResponse>(frame);
                default:
                    throw new ArgumentException($"Unsupported function code {frame[1]}.", nameof(frame));
            }
        }

        private static byte FunctionCodeOf(byte[] frame)
        {
            if (frame == null || frame.Length < 2)
                throw new FormatException("Modbus frame too short.");
            return frame[1];
        }
    }
}
