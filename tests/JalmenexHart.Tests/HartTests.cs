/*
 * Talks HART through a HartCommunicationLite master on the fixture's HART serial line. It checks
 * parameter reads and writes, the reset and zero commands, and the value converters. WithMaster
 * wraps each online test: it takes a pooled connection, opens the master, and always closes the
 * master and releases the connection afterwards. Reads go through a SharedReadBuffer, so
 * parameters answered by the same command are served from one reply until the buffer is reset.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using Communication.HartLite;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Converters;
using Jalmenex.CommonConfiguration.Communications;
using Xunit;

namespace JalmenexHart.Tests
{
    public class HartTests : IClassFixture<Lines>
    {
        /// <summary>
        /// Long address of the simulated device; a different address gets no answer.
        /// </summary>
        private static readonly LongAddress Address = new LongAddress(0x26, 0xE2, new byte[] {0x0A, 0x0B, 0x0C});
        private readonly Lines _lines;

        public HartTests(Lines lines)
        {
            _lines = lines;
        }

        /// <summary>
        /// Runs a job on an opened master; the finally block closes the master and returns the
        /// connection to the pool even when the job throws.
        /// </summary>
        private async Task WithMaster(Func<HartCommunicationLite, Task> job)
        {
            var connection = CommunicationPool.GetSerialPortConnection(_lines.HartPort, 1200, Parity.Odd, 8, StopBits.One);
            {
                var master = new HartCommunicationLite(connection.Transport);
                Assert.Equal(OpenResult.Success, master.Open());
                try
                {
                    await job(master);
                }
                finally
                {
                    master.Close();
                    CommunicationPool.ReleaseConnection(connection);
                }
            }
        }

        /// <summary>
        /// The parameter's name becomes the label, and a write parameter is passed only together
        /// with a write command, null otherwise.
        /// </summary>
        private static HartParameterCommunication Parameter(HartReadCommand read, HartParameter parameter, HartWriteCommand? write, IHartValueConverter converter) =>
            new HartParameterCommunication(parameter.ToString(), read, parameter, write, write == null ? (HartParameter?) null : parameter, parameter, 1, converter);

        // A value read through a command's shared buffer, and served from it until reset.
        [Fact]
        public async Task ReadsThroughTheCommandCacheUntilItIsReset()
        {
            await WithMaster(async master =>
            {
                var buffer = new SharedReadBuffer();
                var deviceType = Parameter(HartReadCommand.Command0, HartParameter.DeviceType, null, new UnsignedHartConverter(2));
                // Command 0 is addressed by short address 0 with no long address.
                Assert.Equal(0x26E2UL, await deviceType.ReadData(master, new ShortAddress(0), null, buffer, null));

                var pv = Parameter(HartReadCommand.Command1, HartParameter.PrimaryVariableValue, null, new FloatHartConverter(4));
                var unit = Parameter(HartReadCommand.Command1, HartParameter.UnitOfMeasurement, null, new UnsignedHartConverter(1));
                Assert.Equal(12.5f, await pv.ReadData(master, null, Address, buffer, null));
                _lines.Hart.Answer(new byte[] {0x82, 0xA6, 0xE2, 0x0A, 0x0B, 0x0C, 43, 0}); // PV zeroed behind the master's back
                // Still 12.5: the stored Command1 reply is reused and the line is not asked again.
                Assert.Equal(12.5f, await pv.ReadData(master, null, Address, buffer, null));
                // The unit comes from the same cached Command1 reply as the PV, without a new
                // request.
                Assert.Equal(32UL, await unit.ReadData(master, null, Address, buffer, null));
                buffer.Reset();
                // After Reset the next read goes to the line and sees the zeroed PV.
                Assert.Equal(0f, await pv.ReadData(master, null, Address, buffer, null));

                var current = Parameter(HartReadCommand.Command2, HartParameter.AlarmLoopCurrent, HartWriteCommand.Command40, new UnsignedHartConverter(1));
                Assert.Equal(1UL, await current.ReadData(master, null, Address, buffer, null));
                Assert.Equal(1UL, await current.ReadData(master, null, Address, buffer, null)); // cached: the same step index
            });
        }

        // A write through the write command, and a device's refusal as the caller's error.
        [Fact]
        public async Task WritesAParameterAndARefusedWriteFails()
        {
            await WithMaster(async master =>
            {
                var buffer = new SharedReadBuffer();
                var damping = Parameter(HartReadCommand.Command15, HartParameter.DampingValue, HartWriteCommand.Command34, new FloatHartConverter(4));
                await damping.WriteData(master, null, Address, buffer, 2.25f);
                // The fixture keeps values as text, so 2.25 appears as "2.25".
                Assert.Equal("2.25", _lines.Hart["damping"]);
                Assert.Equal(2.25f, await damping.ReadData(master, null, Address, buffer, null));

                // The device refuses -1; the refusal reaches the caller as ArgumentException and
                // the stored damping stays 2.25.
                await Assert.ThrowsAsync<ArgumentException>(() => damping.WriteData(master, null, Address, buffer, -1f));
                Assert.Equal("2.25", _lines.Hart["damping"]);

                var upper = Parameter(HartReadCommand.Command15, HartParameter.UpperRangeValue, HartWriteCommand.Command35, new FloatHartConverter(4));
                buffer.Reset();
                await upper.WriteData(master, null, Address, buffer, 250f);
                // Writing the upper range must leave the lower range and unit at 0 and 32 beside
                // the new upper value of 250.
                Assert.Equal(new[] {"250", "0", "32"}, new[] {_lines.Hart["upper"], _lines.Hart["lower"], _lines.Hart["unit"]});

                var silent = new LongAddress(0x26, 0xE2, new byte[] {9, 9, 9});
                // A fresh buffer means nothing cached can answer for the silent address, so the
                // read times out.
                await Assert.ThrowsAsync<TimeoutException>(() => damping.ReadData(master, null, silent, new SharedReadBuffer(), null));
            });
        }

        // Device reset (42) and PV zero (43).
        [Fact]
        public async Task ResetsTheDeviceAndZeroesThePrimaryVariable()
        {
            await WithMaster(async master =>
            {
                var resets = _lines.Hart.Resets;
                // Both commands take an empty payload; only the long address is given.
                await new HartCommand42Communication().WriteData(master, null, null, Address, null, null, new byte[0]);
                Assert.Equal(resets + 1, _lines.Hart.Resets);
                await new HartCommand43Communication().WriteData(master, null, null, Address, null, null, new byte[0]);
                Assert.Equal("0", _lines.Hart["pv"]);
            });
        }

        // HART value conversion (data arrive little-endian, as 032 reverses them).
        [Fact]
        public void ConvertsHartValuesBothWays()
        {
            var single = new FloatHartConverter(4);
            // Bytes from BitConverter convert back to the same float, and the float converts back
            // to the same bytes.
            Assert.Equal(1.5f, single.Convert(BitConverter.GetBytes(1.5f)));
            Assert.Equal(BitConverter.GetBytes(1.5f), single.ConvertBack(1.5f));
            Assert.Equal(1.0f, new FloatHartConverter(2).Convert(new byte[] {0x80, 0x3F}));
            // A width of 5 throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new FloatHartConverter(5).Convert(new byte[5]));

            // Low byte first: FE FF is 0xFFFE, which as a signed 16-bit value is -2; likewise
            // 0x1234 is stored as 0x34 then 0x12.
            Assert.Equal(-2L, new SignedHartConverter(2).Convert(new byte[] {0xFE, 0xFF}));
            Assert.Equal(new byte[] {0xFE, 0xFF}, new SignedHartConverter(2).ConvertBack(-2L));
            Assert.Equal(0x1234UL, new UnsignedHartConverter(2).Convert(new byte[] {0x34, 0x12}));
            Assert.Equal(new byte[] {0x34, 0x12}, new UnsignedHartConverter(2).ConvertBack(0x1234UL));

            var text = new StringHartConverter(6);
            // Text shorter than the width is padded with zero bytes up to 6.
            Assert.Equal(new byte[] {(byte) 'T', (byte) 'A', (byte) 'G', 0, 0, 0}, text.ConvertBack("TAG"));

            var values = new List<Configurer.CommonObjects.ValueTypes.Enum> {new Configurer.CommonObjects.ValueTypes.Enum("mA", 39), new Configurer.CommonObjects.ValueTypes.Enum("kPa", 12)};
            var old = new EnumValue(values, values[0], 0);
            var enumConverter = new EnumHartConverter();
            // The byte selects the item with that code, so 12 gives kPa; an unknown code 7 gives
            // an item titled "7", and ConvertBack writes the selected item's code, 39.
            Assert.Equal("kPa", ((EnumValue) enumConverter.Update(new byte[] {12}, old)).SelectedValue.Title);
            Assert.Equal("7", ((EnumValue) enumConverter.Update(new byte[] {7}, old)).SelectedValue.Title);
            Assert.Equal(new byte[] {39}, enumConverter.ConvertBack(old));

            var steps = new FixedCurrentValueConverter();
            // A float maps to a one-byte value and back to four bytes, and 25 is out of range and
            // throws.
            Assert.Equal(new byte[] {3}, steps.Convert(BitConverter.GetBytes(12f)));
            Assert.Equal(new byte[] {0x41, 0x40, 0, 0}, steps.ConvertBack(new byte[] {3}));
            Assert.Throws<ArgumentOutOfRangeException>(() => steps.Convert(BitConverter.GetBytes(25f)));
        }
    }
}
