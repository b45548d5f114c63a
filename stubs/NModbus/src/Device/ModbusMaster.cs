// Stand-in for NModbus4 (not served by a registry): a Modbus master over RTU or TCP.
using System;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Modbus.Data;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.Device
{
    public interface IModbusMaster : IDisposable
    {
        ModbusTransport Transport { get; }

        Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        Task WriteSingleCoilAsync(byte slaveAddress, ushort coilAddress, bool value);

        Task WriteSingleRegisterAsync(byte slaveAddress, ushort registerAddress, ushort value);

        Task WriteMultipleCoilsAsync(byte slaveAddress, ushort startAddress, bool[] data);

        Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data);
    }

    public abstract class ModbusMaster : IModbusMaster
    {
        protected ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; }

        public Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            ReadDiscretes(FunctionCodes.ReadCoils, slaveAddress, startAddress, numberOfPoints);

        public Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            ReadDiscretes(FunctionCodes.ReadInputs, slaveAddress, startAddress, numberOfPoints);

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            ReadRegisters(FunctionCodes.ReadHoldingRegisters, slaveAddress, startAddress, numberOfPoints);

        public Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            ReadRegisters(FunctionCodes.ReadInputRegisters, slaveAddress, startAddress, numberOfPoints);

        public Task WriteSingleCoilAsync(byte slaveAddress, ushort coilAddress, bool value) =>
            Send<WriteSingleCoilRequestResponse>(new WriteSingleCoilRequestResponse(slaveAddress, coilAddress, value));

        public Task WriteSingleRegisterAsync(byte slaveAddress, ushort registerAddress, ushort value) =>
            Send<WriteSingleRegisterRequestResponse>(new WriteSingleRegisterRequestResponse(slaveAddress, registerAddress, value));

        /// <summary>
        /// Nor is data checked for null or length, as NModbus4 does before building the request.
        /// </summary>
        public Task WriteMultipleCoilsAsync(byte slaveAddress, ushort startAddress, bool[] data) =>
            Send<WriteMultipleCoilsResponse>(new WriteMultipleCoilsRequest(slaveAddress, startAddress, new DiscreteCollection(data)));

        public Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data) =>
            Send<WriteMultipleRegistersResponse>(new WriteMultipleRegistersRequest(slaveAddress, startAddress, new RegisterCollection(data)));

        /// <summary>
        /// No count check here, unlike NModbus4, which throws ArgumentException for more than 2000
        /// coils or inputs or 125 registers, or for zero. This stub sends any count.
        /// </summary>
        private async Task<bool[]> ReadDiscretes(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            var response = await Send<ReadCoilsInputsResponse>(new ReadCoilsInputsRequest(functionCode, slaveAddress, startAddress, numberOfPoints));
            return response.Data.Take(numberOfPoints).ToArray();
        }

        private async Task<ushort[]> ReadRegisters(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            var response = await Send<ReadHoldingInputRegistersResponse>(new ReadHoldingInputRegistersRequest(functionCode, slaveAddress, startAddress, numberOfPoints));
            return response.Data.ToArray();
        }

        private Task<T> Send<T>(IModbusMessage request) where T : IModbusMessage, new() =>
            Task.Run(() => Transport.UnicastMessage<T>(request));

        public void Dispose() => Transport.Dispose();
    }

    public class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort) => new ModbusSerialMaster(new ModbusRtuTransport(serialPort));
    }

    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient) => new ModbusIpMaster(new ModbusIpTransport(tcpClient));
    }
}
