// Stand-in for NModbus4 (not served by a registry): the error a Modbus master raises when the
// device answers with an exception response.
using System;
using Modbus.Message;

namespace Modbus
{
    public class SlaveException : Exception
    {
        public SlaveException(SlaveExceptionResponse response)
            : base($"Function {response.FunctionCode & 0x7F}: slave exception code {response.SlaveExceptionCode}")
        {
            SlaveAddress = response.SlaveAddress;
            FunctionCode = response.FunctionCode;
            SlaveExceptionCode = response.SlaveExceptionCode;
        }

        public byte SlaveAddress { get; }

        public byte FunctionCode { get; }

        public byte SlaveExceptionCode { get; }
    }
}
