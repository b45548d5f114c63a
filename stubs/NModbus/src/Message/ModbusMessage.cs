// Stand-in for NModbus4 (not served by a registry): Modbus request and response messages. A
// frame is the slave address followed by the protocol data unit (function code and data).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Modbus.Message
{
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }

        byte SlaveAddress { get; set; }

        ushort TransactionId { get; set; }

        byte[] MessageFrame { get; }

        byte[] ProtocolDataUnit { get; }

        void Initialize(byte[] frame);
    }

    public abstract class ModbusMessage : IModbusMessage
    {
        protected ModbusMessage()
        {
        }

        protected ModbusMessage(byte slaveAddress, byte functionCode)
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
        }

        public byte FunctionCode { get; set; }

        public byte SlaveAddress { get; set; }

        public ushort TransactionId { get; set; }

        public byte[] MessageFrame => new[] {SlaveAddress}.Concat(ProtocolDataUnit).ToArray();

        public byte[] ProtocolDataUnit
        {
            get
            {
                var pdu = new List<byte> {FunctionCode};
                WriteData(pdu);
                return pdu.ToArray();
            }
        }

        public void Initialize(byte[] frame)
        {
            if (frame == null || frame.Length < 2 + MinimumDataLength)
                throw new FormatException("Modbus frame too short.");
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            ReadData(frame, 2);
        }

        protected abstract int MinimumDataLength { get; }

        protected abstract void WriteData(List<byte> pdu);

        protected abstract void ReadData(byte[] frame, int offset);

        protected static ushort ReadUInt16(byte[] frame, int offset) => (ushort) ((frame[offset] << 8) | frame[offset + 1]);

        protected static void WriteUInt16(List<byte> pdu, ushort value)
        {
            pdu.Add((byte) (value >> 8));
            pdu.Add((byte) value);
        }

        protected static byte[] Slice(byte[] frame, int offset, int count)
        {
            if (frame.Length < offset + count)
                throw new FormatException("Modbus frame too short.");
            return frame.Skip(offset).Take(count).ToArray();
        }
    }

    /// <summary>A message with a start address and a number of points (reads, and multiple-write responses).</summary>
    public abstract class AddressCountMessage : ModbusMessage
    {
        protected AddressCountMessage()
        {
        }

        protected AddressCountMessage(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            : base(slaveAddress, functionCode)
        {
            StartAddress = startAddress;
            NumberOfPoints = numberOfPoints;
        }

        public ushort StartAddress { get; set; }

        public ushort NumberOfPoints { get; set; }

        protected override int MinimumDataLength => 4;

        protected override void WriteData(List<byte> pdu)
        {
            WriteUInt16(pdu, StartAddress);
            WriteUInt16(pdu, NumberOfPoints);
        }

        protected override void ReadData(byte[] frame, int offset)
        {
            StartAddress = ReadUInt16(frame, offset);
            NumberOfPoints = ReadUInt16(frame, offset + 2);
        }
    }

    /// <summary>
    /// This stub never checks the answer against the request. NModbus4 compares the answer's byte
    /// count with (NumberOfPoints + 7) / 8 and throws IOException on a mismatch; for 10 coils that
    /// expects 2 bytes.
    /// </summary>
    public class ReadCoilsInputsRequest : AddressCountMessage
    {
        public ReadCoilsInputsRequest()
        {
        }

        public ReadCoilsInputsRequest(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            : base(functionCode, slaveAddress, startAddress, numberOfPoints)
        {
        }
    }

    /// <summary>
    /// This stub accepts an answer of any byte count. NModbus4 expects NumberOfPoints * 2 bytes (6
    /// for 3 registers) and throws IOException otherwise.
    /// </summary>
    public class ReadHoldingInputRegistersRequest : AddressCountMessage
    {
        public ReadHoldingInputRegistersRequest()
        {
        }

        public ReadHoldingInputRegistersRequest(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            : base(functionCode, slaveAddress, startAddress, numberOfPoints)
        {
        }
    }

    public class WriteMultipleCoilsResponse : AddressCountMessage
    {
        public WriteMultipleCoilsResponse()
        {
        }

        public WriteMultipleCoilsResponse(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            : base(Modbus.FunctionCodes.WriteMultipleCoils, slaveAddress, startAddress, numberOfPoints)
        {
        }
    }

    public class WriteMultipleRegistersResponse : AddressCountMessage
    {
        public WriteMultipleRegistersResponse()
        {
        }

        public WriteMultipleRegistersResponse(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            : base(Modbus.FunctionCodes.WriteMultipleRegisters, slaveAddress, startAddress, numberOfPoints)
        {
        }
    }

    public class ReadCoilsInputsResponse : ModbusMessage
    {
        public ReadCoilsInputsResponse()
        {
        }

        public ReadCoilsInputsResponse(byte functionCode, byte slaveAddress, Data.DiscreteCollection data)
            : base(slaveAddress, functionCode)
        {
            Data = data;
        }

        public byte ByteCount => Data.ByteCount;

        public Data.DiscreteCollection Data { get; set; }

        protected override int MinimumDataLength => 1;

        protected override void WriteData(List<byte> pdu)
        {
            pdu.Add(ByteCount);
            pdu.AddRange(Data.NetworkBytes);
        }

        protected override void ReadData(byte[] frame, int offset) =>
            Data = new Data.DiscreteCollection(Slice(frame, offset + 1, frame[offset]));
    }

    public class ReadHoldingInputRegistersResponse : ModbusMessage
    {
        public ReadHoldingInputRegistersResponse()
        {
        }

        public ReadHoldingInputRegistersResponse(byte functionCode, byte slaveAddress, Data.RegisterCollection data)
            : base(slaveAddress, functionCode)
        {
            Data = data;
        }

        public byte ByteCount => Data.ByteCount;

        public Data.RegisterCollection Data { get; set; }

        protected override int MinimumDataLength => 1;

        protected override void WriteData(List<byte> pdu)
        {
            pdu.Add(ByteCount);
            pdu.AddRange(Data.NetworkBytes);
        }

        protected override void ReadData(byte[] frame, int offset)
        {
            var bytes = Slice(frame, offset + 1, frame[offset]);
            Data = new Data.RegisterCollection(Enumerable.Range(0, bytes.Length / 2).Select(i => ReadUInt16(bytes, i * 2)).ToArray());
        }
    }

    /// <summary>Function 5; the value goes on the wire as 0xFF00 (on) or 0x0000 (off).</summary>
    public class WriteSingleCoilRequestResponse : ModbusMessage
    {
        public WriteSingleCoilRequestResponse()
        {
        }

        public WriteSingleCoilRequestResponse(byte slaveAddress, ushort startAddress, bool coilState)
            : base(slaveAddress, Modbus.FunctionCodes.WriteSingleCoil)
        {
            StartAddress = startAddress;
            Data = new Data.RegisterCollection(coilState ? (ushort) 0xFF00 : (ushort) 0);
        }

        public ushort StartAddress { get; set; }

        public Data.RegisterCollection Data { get; set; }

        protected override int MinimumDataLength => 4;

        protected override void WriteData(List<byte> pdu)
        {
            WriteUInt16(pdu, StartAddress);
            pdu.AddRange(Data.NetworkBytes);
        }

        protected override void ReadData(byte[] frame, int offset)
        {
            StartAddress = ReadUInt16(frame, offset);
            Data = new Data.RegisterCollection(ReadUInt16(frame, offset + 2));
        }
    }

    public class WriteSingleRegisterRequestResponse : ModbusMessage
    {
        public WriteSingleRegisterRequestResponse()
        {
        }

        public WriteSingleRegisterRequestResponse(byte slaveAddress, ushort startAddress, ushort registerValue)
            : base(slaveAddress, Modbus.FunctionCodes.WriteSingleRegister)
        {
            StartAddress = startAddress;
            Data = new Data.RegisterCollection(registerValue);
        }

        public ushort StartAddress { get; set; }

        public Data.RegisterCollection Data { get; set; }

        protected override int MinimumDataLength => 4;

        protected override void WriteData(List<byte> pdu)
        {
            WriteUInt16(pdu, StartAddress);
            pdu.AddRange(Data.NetworkBytes);
        }

        protected override void ReadData(byte[] frame, int offset)
        {
            StartAddress = ReadUInt16(frame, offset);
            Data = new Data.RegisterCollection(ReadUInt16(frame, offset + 2));
        }
    }

    public class WriteMultipleCoilsRequest : AddressCountMessage
    {
        public WriteMultipleCoilsRequest()
        {
        }

        public WriteMultipleCoilsRequest(byte slaveAddress, ushort startAddress, Data.DiscreteCollection data)
            : base(Modbus.FunctionCodes.WriteMultipleCoils, slaveAddress, startAddress, (ushort) data.Count)
        {
            Data = data;
        }

        public byte ByteCount => Data.ByteCount;

        public Data.DiscreteCollection Data { get; set; }

        protected override int MinimumDataLength => 5;

        protected override void WriteData(List<byte> pdu)
        {
            base.WriteData(pdu);
            pdu.Add(ByteCount);
            pdu.AddRange(Data.NetworkBytes);
        }

        protected override void ReadData(byte[] frame, int offset)
        {
            base.ReadData(frame, offset);
            var bits = new Data.DiscreteCollection(Slice(frame, offset + 5, frame[offset + 4]));
            Data = new Data.DiscreteCollection(bits.Take(NumberOfPoints).ToArray());
        }
    }

    public class WriteMultipleRegistersRequest : AddressCountMessage
    {
        public WriteMultipleRegistersRequest()
        {
        }

        public WriteMultipleRegistersRequest(byte slaveAddress, ushort startAddress, Data.RegisterCollection data)
            : base(Modbus.FunctionCodes.WriteMultipleRegisters, slaveAddress, startAddress, (ushort) data.Count)
        {
            Data = data;
        }

        public byte ByteCount => Data.ByteCount;

        public Data.RegisterCollection Data { get; set; }

        protected override int MinimumDataLength => 5;

        protected override void WriteData(List<byte> pdu)
        {
            base.WriteData(pdu);
            pdu.Add(ByteCount);
            pdu.AddRange(Data.NetworkBytes);
        }

        protected override void ReadData(byte[] frame, int offset)
        {
            base.ReadData(frame, offset);
            var bytes = Slice(frame, offset + 5, frame[offset + 4]);
            Data = new Data.RegisterCollection(Enumerable.Range(0, bytes.Length / 2).Select(i => ReadUInt16(bytes, i * 2)).ToArray());
        }
    }

    /// <summary>The device's answer when it cannot serve a request: function code with bit 7 set and an exception code.</summary>
    public class SlaveExceptionResponse : ModbusMessage
    {
        public SlaveExceptionResponse()
        {
        }

        public SlaveExceptionResponse(byte slaveAddress, byte functionCode, byte exceptionCode)
            : base(slaveAddress, functionCode)
        {
            SlaveExceptionCode = exceptionCode;
        }

        public byte SlaveExceptionCode { get; set; }

        protected override int MinimumDataLength => 1;

        protected override void WriteData(List<byte> pdu) => pdu.Add(SlaveExceptionCode);

        protected override void ReadData(byte[] frame, int offset) => SlaveExceptionCode = frame[offset];
    }
}
