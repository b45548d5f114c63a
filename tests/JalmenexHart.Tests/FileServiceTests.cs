/*
 * Checks the services that devices built from file descriptions get: the protocol table for
 * Jalmenex and Modbus parameters, reboot and PV zero over HART, reboot over Modbus, the PR200
 * loader process, and the read/write timeout settings. Devices come either from
 * DeviceFactory.CreateDevice for offline use or from FileDevices.Build bound to a serial line of
 * the shared Lines fixture. The fixture's HART and Modbus counterparts record what the devices
 * write. The timeout test changes persisted settings and writes the previous values back at its
 * end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Adjustment.CommonCommunication.Communications;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Communications.Timeouts;
using CommonFileConfigurationCommunication.Factories;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Services;
using Jalmenex.CommonConfiguration;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.TreeNodes;
using Xunit;

namespace JalmenexHart.Tests
{
    /// <summary>
    /// All tests share one Lines instance, so counters are read before an action and compared after
    /// it rather than assumed to start at zero.
    /// </summary>
    public class FileServiceTests : IClassFixture<Lines>
    {
        private readonly Lines _lines;

        public FileServiceTests(Lines lines)
        {
            _lines = lines;
        }

        /// <summary>
        /// A property, so each use builds new settings: address 0, 1200 baud, odd parity, 8 data
        /// bits and one stop bit on the HART port.
        /// </summary>
        private SerialPortDeviceCommunicationSettings HartLine => new SerialPortDeviceCommunicationSettings("0", 1200, Parity.Odd, 8, StopBits.One, _lines.HartPort);

        // The protocol table of an offline device built from its file, for Jalmenex and
        // for Modbus parameters.
        [Fact]
        public void ShowsTheProtocolTableOfJalmenexAndModbusParameters()
        {
            // The device is offline, so the table is built from the file alone, with no line.
            var jalmenex = DeviceFactory.CreateDevice(FileDevices.Jalmenex(), "Offline", "Test");
            var table = jalmenex.DeviceCommunication.GetService<IProtocolInfoService>()
                .CreateCommunicationTable(jalmenex.RootParameterCatalogue.Parameters);
            var input = table.Rows.Cast<DataRow>().Single(r => (string) r[0] == "a.in");
            // Expected cells of the a.in row in column order, starting with its name and the
            // device MK110.
            Assert.Equal(new object[] {"a.in", "MK110", "a.in", 0, 2, "I", 2}, input.ItemArray);
            // A parameter lacking that cell gets DBNull in column 4 rather than a number.
            Assert.Equal(DBNull.Value, table.Rows.Cast<DataRow>().Single(r => (string) r[0] == "t.in")[4]);

            var config = new DeviceConfiguration {Name = "MV210", Protocol = new Protocol("Modbus RTU", new[] {Channels.Com})};
            // Register 0x1A, two registers long, with words not in little-endian order.
            config.Nodes.Add(new Parameter(1, 0, Guid.NewGuid(), ConfigValueType.Float.ToString())
            {
                Name = "Level", DefaultValue = 0f,
                Communication = new ModbusCommunication {Registry = 0x1A, Length = 2, IsLittleEndianWords = false}
            });
            var modbus = DeviceFactory.CreateDevice(config, "Offline", "Test");
            var row = modbus.DeviceCommunication.GetService<IProtocolInfoService>()
                .CreateCommunicationTable(modbus.RootParameterCatalogue.Parameters).Rows[0];
            Assert.Equal("Level", row[0]);
            Assert.Equal("MV210", row[1]);
            // The register appears twice: 0x1A as the number 26, and as the hex text 0x001A padded
            // to four digits.
            Assert.Equal((ushort) 26, row[2]);
            Assert.Equal("0x001A", row[3]);
            Assert.Equal((ushort) 2, row[4]);
        }

        // Reboot and PV zero of a HART device built from its file.
        [Fact]
        public async Task RebootsAndZeroesAHartDevice()
        {
            var device = FileDevices.Build(FileDevices.Hart(), _lines.Folder, HartLine);
            var communication = (DeviceHartCommunication) device.DeviceCommunication;
            Assert.Equal(DeviceOnlineStatus.Online, await communication.CheckIsOnline());
            // The long address is known after the online check and prints as dash-separated hex
            // bytes.
            Assert.Equal("26-E2-0A-0B-0C", communication.LongAddress.ToString());
            // Among all services of the communication, exactly two are reboot or zero adjustment.
            Assert.Equal(2, communication.GetServices().Count(s => s.Value is IRebootService || s.Value is IZeroAdjustmentService));

            var resets = _lines.Hart.Resets;
            // The line's reset counter grows by one per reboot.
            await communication.GetService<IRebootService>().Reboot(communication);
            Assert.Equal(resets + 1, _lines.Hart.Resets);

            Assert.Equal(ReadWriteStatus.Success, (await device.ReadParameters()).Status);
            Assert.True(await communication.GetService<IZeroAdjustmentService>().SetZero(communication));
            // The line's stored PV becomes 0, and the next read shows 0 in the device's PV
            // parameter.
            Assert.Equal("0", _lines.Hart["pv"]);
            await device.ReadParameters();
            Assert.Equal(0f, device.RootParameterCatalogue.Parameters.Single(p => p.Name == "PV").Value);
        }

        // The reboot parameter is written with its default value.
        [Fact]
        public async Task RebootsAModbusDevice()
        {
            var config = new DeviceConfiguration {Name = "MU110", Version = "1.2", Protocol = new Protocol("Modbus RTU", new[] {Channels.Com})};
            // Builds a one-register unsigned parameter written with WriteSingleRegister, carrying
            // the given default value.
            Parameter Register(int id, string name, ushort register, ulong value) =>
                new Parameter(id, 0, Guid.NewGuid(), ConfigValueType.Uinteger.ToString())
                {
                    Name = name, DefaultValue = value,
                    Communication = new ModbusCommunication {Registry = register, Length = 1, ModbusWriteCommand = ModbusWriteCommand.WriteSingleRegister}
                };
            var reboot = Register(1, "Reboot", 16, 1);
            // RebootOption marks the parameter the reboot service writes.
            reboot.Options.Add(new Jalmenex.CommonConfiguration.NodeOptions.RebootOption());
            var model = Register(2, "Model", 17, 7);
            // Model carries OnlineCheckOption, and the online check below must succeed with it.
            model.Options.Add(new Jalmenex.CommonConfiguration.NodeOptions.OnlineCheckOption());
            config.Nodes.AddRange(new Node[] {reboot, model});

            var device = FileDevices.Build(config, _lines.Folder, new SerialPortDeviceCommunicationSettings("3", 9600, Parity.None, 8, StopBits.One, _lines.ModbusPort));
            Assert.Equal(DeviceOnlineStatus.Online, await device.DeviceCommunication.CheckIsOnline());
            await device.DeviceCommunication.GetService<IRebootService>().Reboot(device.DeviceCommunication);
            // Holding register 16 now holds 1, the reboot parameter's default.
            Assert.Equal(1, _lines.Modbus.Value("holding", 16));
        }

        private sealed class Progress : IProgress<int>
        {
            /// <summary>
            /// Records every reported value in order.
            /// </summary>
            public readonly List<int> Values = new List<int>();
            public void Report(int value) => Values.Add(value);
        }

        // The PR200 loader runs the loader program with the port, turns its progress lines
        // into percents, and fails on an error line.
        [Fact]
        public async Task Pr200LoaderRunsTheLoaderProgramAndReportsProgress()
        {
            // Writes a sh script into the fixture folder and makes it executable with chmod, so
            // this test needs a host with sh and chmod.
            string Script(string name, string body)
            {
                var path = Path.Combine(_lines.Folder, name);
                File.WriteAllText(path, "#!/bin/sh\n" + body);
                Process.Start("chmod", "+x " + path).WaitForExit();
                return path;
            }

            var loader = new Pr200Loader(new SerialPortDeviceCommunicationSettings("1", 115200, Parity.None, 8, StopBits.One, "/dev/ttyPR200"));
            // The script exits 1 with a message on stderr unless its first two arguments are
            // /silent and /portname: plus the port, so passing also proves how the loader calls
            // the program.
            var good = Script("loader.sh", "[ \"$1 $2\" = \"/silent /portname:/dev/ttyPR200\" ] || { echo \"bad arguments $*\" >&2; exit 1; }\n" +
                                          "echo progressMaxValue=300\necho progressValue=100\necho progressValue=200\necho progressValue=300\n");
            var progress = new Progress();
            Assert.True(await loader.UpdateFirmware(good, progress));
            Assert.Equal(new[] {0, 50, 100}, progress.Values);

            var failing = Script("failing.sh", "echo progressMaxValue=10\necho 'device does not answer' >&2\n");
            // This script prints only the maximum and then a line on stderr, and the loader must
            // return false.
            Assert.False(await loader.UpdateFirmware(failing, new Progress()));
        }

        // A timeout out of range is refused with the range in the message, a good one is
        // kept and the Jalmenex loader and the Modbus devices of the factory use it.
        [Fact]
        public void TimeoutsRefuseValuesOutOfRangeAndPersistGoodOnes()
        {
            // The saved value is kept so it can be restored at the end, since SaveChanges persists
            // beyond this test.
            var previous = new JalmenexReadWriteTimeout().Value;
            var jalmenex = new JalmenexReadWriteTimeout {Value = 100};
            // 100 is refused, and both the Error text and the per-property indexer name the bounds
            // 160 and 300000.
            Assert.False(jalmenex.IsValid);
            Assert.Contains("160", jalmenex.Error);
            Assert.Contains("300000", jalmenex[nameof(jalmenex.Value)]);
            jalmenex.Value = 500;
            Assert.True(jalmenex.IsValid);
            Assert.Equal(string.Empty, jalmenex.Error);
            jalmenex.SaveChanges();
            // A new instance reads the saved 500, and the static
            // JalmenexMasterLoader.JalmenexReadTimeout follows it.
            Assert.Equal(500, new JalmenexReadWriteTimeout().Value);
            Assert.Equal(500, JalmenexMasterLoader.JalmenexReadTimeout);

            var previousModbus = new ModbusReadWriteTimeout().Value;
            // 300001 is refused as out of range.
            var modbus = new ModbusReadWriteTimeout {Value = 300001};
            Assert.False(modbus.IsValid);
            modbus.Value = 400;
            Assert.True(modbus.IsValid);
            modbus.SaveChanges();
            Assert.Equal(400, new ModbusReadWriteTimeout().Value);
            var device = DeviceFactory.CreateDevice(new DeviceConfiguration {Name = "MU110"},
                new SerialPortDeviceCommunicationSettings("3", 9600, Parity.None, 8, StopBits.One, _lines.ModbusPort), new List<AdditionalStatus>(), "Test");
            // A Modbus serial device created afterwards takes the saved 400 as its
            // ReadWriteTimeout.
            Assert.Equal(400, ((DeviceModbusSerialCommunication) device.DeviceCommunication).ReadWriteTimeout);

            // Restores both persisted timeouts to their values from before the test.
            new JalmenexReadWriteTimeout {Value = previous}.SaveChanges();
            new ModbusReadWriteTimeout {Value = previousModbus}.SaveChanges();
        }
    }
}
