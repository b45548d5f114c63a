using System;
using System.IO.Ports;
using System.Net;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using Adjustment.ModbusConfigurations.Communications;
using Adjustment.ModbusConfigurations.Converters;
using Modbus.Device;
using Xunit;

namespace Modbus.Tests
{
    public class ModbusTests : IClassFixture<Lines>
    {
        private readonly Lines _lines;

        public ModbusTests(Lines lines)
        {
            _lines = lines;
        }

        [Fact]
        public async Task ReadsAndWritesEachKindOverTcp()
        {
            // Must be released below; the finally block does it on failure too.
            var connection = await CommunicationPool.GetTcpConnection(IPAddress.Loopback, _lines.TcpPort);
            try
            {
                var master = ModbusIpMaster.CreateIp(connection.Transport);
                master.Transport.ReadTimeout = master.Transport.WriteTimeout = 1000;
                var coil = new ModbusCoilsCommunication("coil", 1, 0, 1, new UnsignedModbusConverter(1), false);
                var input = new ModbusDiscreteInputsCommunication("input", 2, 0, 1, new UnsignedModbusConverter(1));
                var holding = new ModbusHoldingRegistryCommunication("holding", 3, 10, 1, new UnsignedModbusConverter(2), true);
                var inputRegister = new ModbusInputRegistersCommunication("inputregister", 4, 5, 1, new UnsignedModbusConverter(2));

                await coil.WriteData(master, 1, 1UL);
                Assert.Equal(1UL, await coil.ReadData(master, 1, null));
                Assert.Equal(1UL, await input.ReadData(master, 1, null));
                Assert.Equal(1234UL, await holding.ReadData(master, 1, null));
                await holding.WriteData(master, 1, 4321UL);
                Assert.Equal(4321, _lines.Device.Value("holding", 10));
                // Input register 5 is expected to report the 4321 just written to holding register
                // 10.
                Assert.Equal(4321UL, await inputRegister.ReadData(master, 1, null));
                Assert.Equal("Read Input Registers (0x04)", inputRegister.ReadFunctionName);
            }
            finally
            {
                CommunicationPool.ReleaseConnection(connection);
            }
        }

        [Fact]
        public async Task WritesAndReadsAFloatOverRtu()
        {
            var connection = CommunicationPool.GetSerialPortConnection(_lines.MasterPort, 9600, Parity.None, 8, StopBits.One);
            try
            {
                var master = ModbusSerialMaster.CreateRtu(connection.Transport);
                master.Transport.ReadTimeout = master.Transport.WriteTimeout = 1500;
                // Two registers with the high word first.
                var holding = new ModbusHoldingRegistryCommunication("float", 5, 0, 2, new FloatModbusConveter(4), false, isLittlEndianWords: false);

                await holding.WriteData(master, 1, 12.5m);
                // 12.5 as an IEEE single is 0x41480000, so register 0 gets the high word 0x4148.
                Assert.Equal(0x4148, _lines.Device.Value("holding", 0));
                Assert.Equal(12.5m, await holding.ReadData(master, 1, null));
            }
            finally
            {
                CommunicationPool.ReleaseConnection(connection);
            }
        }

        [Fact]
        public async Task DeviceExceptionAndSilenceComeBackAsErrors()
        {
            var connection = await CommunicationPool.GetTcpConnection(IPAddress.Loopback, _lines.TcpPort);
            try
            {
                var master = ModbusIpMaster.CreateIp(connection.Transport);
                // A short read timeout keeps the silent case below quick.
                master.Transport.ReadTimeout = 300;
                var missing = new ModbusHoldingRegistryCommunication("missing", 6, 99, 1, new UnsignedModbusConverter(2), true);

                var error = await Assert.ThrowsAsync<SlaveException>(() => missing.ReadData(master, 1, null));
                // Register 99 is not on the device, so it answers with Modbus exception code 2, an
                // illegal data address.
                Assert.Equal(2, error.SlaveExceptionCode);
                // Unit 7 gets no answer, so the 300 ms read timeout raises TimeoutException.
                await Assert.ThrowsAsync<TimeoutException>(() => missing.ReadData(master, 7, null));
            }
            finally
            {
                CommunicationPool.ReleaseConnection(connection);
            }
        }
    }
}
