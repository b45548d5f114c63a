/*
 * Checks two things. First, the Modbus value converters from ModbusConverterFactory, which turn
 * raw register bytes into typed values and back. Second, the RTU and ASCII frame parsers, which
 * turn raw bytes into request, response or error messages. A converter is chosen by element type,
 * byte length and desired view, and all of them share one error-text table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Adjustment.ModbusConfigurations;
using Adjustment.ModbusConfigurations.DeviceStructs;
using Adjustment.ModbusConfigurations.Frames;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using Modbus.Message;
using Xunit;
using EnumEntry = Configurer.CommonObjects.ValueTypes.Enum;

namespace Modbus.Tests
{
    public class ConverterAndFrameTests
    {
        /// <summary>
        /// Only 0xF1 has a text; any other error code gets the generic "Error code N" text, as the
        /// 0xF2 case below shows.
        /// </summary>
        private static readonly Dictionary<int, string> ErrorTexts = new Dictionary<int, string> {{0xF1, "Break"}};

        private static Adjustment.ModbusConfigurations.Converters.IModbusValueConverter Converter(ElementType type, int length,
            ElementDesiredView view = ElementDesiredView.None) => ModbusConverterFactory.GetConverter(type, length, view, ErrorTexts);

        /// <summary>
        /// One converter is used both ways, so a value must survive Convert and ConvertBack
        /// unchanged.
        /// </summary>
        private static void RoundTrip(ElementType type, int length, byte[] raw, object value)
        {
            var converter = Converter(type, length);
            Assert.Equal(value, converter.Convert(raw));
            Assert.Equal(raw, converter.ConvertBack(value));
        }

        [Fact]
        public void ConvertersTurnRegistersIntoValuesAndBack()
        {
            // Multi-byte integers are little-endian: 0x34, 0x12 is 0x1234, and 0xFE, 0xFF read as
            // signed is -2.
            RoundTrip(ElementType.Unsigned, 2, new byte[] {0x34, 0x12}, 0x1234UL);
            RoundTrip(ElementType.Signed, 2, new byte[] {0xFE, 0xFF}, -2L);
            // Finite floats come back as decimal, so 1.5f converts to 1.5m.
            RoundTrip(ElementType.Float, 4, BitConverter.GetBytes(1.5f), 1.5m);
            // A sensor's "no reading" NaN has no decimal: it stays a float.
            RoundTrip(ElementType.Float, 4, BitConverter.GetBytes(float.NaN), float.NaN);
            // 0x00015180 is 86400 seconds, one day. The asserted 2000-01-02 therefore places the
            // zero of both DateTime and Date at 2000-01-01.
            RoundTrip(ElementType.DateTime, 4, new byte[] {0x80, 0x51, 0x01, 0x00}, new DateTime(2000, 1, 2));
            RoundTrip(ElementType.Date, 4, new byte[] {0x80, 0x51, 0x01, 0x00}, new DateTime(2000, 1, 2));
            // Time holds a count of seconds, here 90.
            RoundTrip(ElementType.Time, 2, new byte[] {90, 0}, TimeSpan.FromSeconds(90));
            // The zero bytes padding the six-byte field are dropped by Convert and put back by
            // ConvertBack.
            RoundTrip(ElementType.String, 6, Encoding.Default.GetBytes("abc\0\0\0"), "abc");
            // Address bytes are stored in reverse order: 1, 0, 0, 127 is 127.0.0.1.
            RoundTrip(ElementType.IpAddress, 4, new byte[] {1, 0, 0, 127}, IPAddress.Loopback);

            // In the error-code view, three zero bytes followed by a code byte read as that code.
            // 0xF1 maps to its text, 0xF2 (242) has none so it gets the generic text, and an
            // ordinary float still converts to decimal.
            var withErrors = Converter(ElementType.Float, 4, ElementDesiredView.FloatWithErrorCode);
            Assert.Equal("Break", withErrors.Convert(new byte[] {0, 0, 0, 0xF1}));
            Assert.Equal("Error code 242", withErrors.Convert(new byte[] {0, 0, 0, 0xF2}));
            Assert.Equal(1.5m, withErrors.Convert(BitConverter.GetBytes(1.5f)));

            // Enum and fix point keep what the raw value lacks from the previous value: only Update works.
            var fixPoint = Converter(ElementType.FixPoint, 2);
            // 0xC7, 0xCF is 0xCFC7 = 53191 unsigned, which as a signed 16-bit value is 53191 -
            // 65536 = -12345. The scale 2 comes from the previous FixPoint passed to Update.
            Assert.Equal(new FixPoint(-12345, 2), fixPoint.Update(new byte[] {0xC7, 0xCF}, new FixPoint(0, 2)));
            Assert.Equal(new byte[] {0xC7, 0xCF}, fixPoint.ConvertBack(new FixPoint(-12345, 2)));
            // Convert has no previous value to take the scale from, so FixPoint refuses it.
            Assert.Throws<NotSupportedException>(() => fixPoint.Convert(new byte[2]));
            var entries = new[] {new EnumEntry("Off", 0), new EnumEntry("On", 1)};
            // Update takes the entry list from the previous EnumValue and selects the entry whose
            // value equals the raw 1.
            var enumValue = (EnumValue) Converter(ElementType.Enum, 2).Update(new byte[] {1, 0}, new EnumValue(entries, entries[0]));
            Assert.Equal("On", enumValue.SelectedValue.Title);
            Assert.Equal(new byte[] {1, 0}, Converter(ElementType.Enum, 2).ConvertBack(enumValue));
            // The raw 5 matches no entry, so Update throws.
            Assert.Throws<ArgumentException>(() => Converter(ElementType.Enum, 2).Update(new byte[] {5, 0}, enumValue));
        }

        [Fact]
        public void ParsesRtuAndAsciiFrames()
        {
            // Slave 1, function 3, start 0x000A = 10, one register, then the CRC bytes A4 08 read
            // low byte first as 0x08A4.
            var request = new ModbusRtu(new byte[] {0x01, 0x03, 0x00, 0x0A, 0x00, 0x01, 0xA4, 0x08}, MessageType.Request);
            var read = Assert.IsType<ReadHoldingInputRegistersRequest>(request.ModbusMessage);
            Assert.Equal(new object[] {(byte) 1, (byte) 3, (ushort) 10, (ushort) 1}, new object[] {read.SlaveAddress, read.FunctionCode, read.StartAddress, read.NumberOfPoints});
            Assert.Equal(0x08A4, request.Crc);
            // Changing the last CRC byte makes the check fail; the parser then leaves
            // ModbusMessage null instead of throwing.
            Assert.Null(new ModbusRtu(new byte[] {0x01, 0x03, 0x00, 0x0A, 0x00, 0x01, 0xA4, 0x09}, MessageType.Request).ModbusMessage);

            // Address 01, function 03, byte count 02, data 04D2 = 1234, LRC 24: 01+03+02+04+D2 =
            // 0xDC, whose two's complement is 0x24.
            var response = new ModbusAscii(Encoding.ASCII.GetBytes(":01030204D224\r\n"), MessageType.Response);
            Assert.Equal(new ushort[] {1234}, Assert.IsType<ReadHoldingInputRegistersResponse>(response.ModbusMessage).Data.ToArray());
            Assert.Equal(0x24, response.Lrc);
            // 0x83 is function 3 with the high bit set, which marks an exception reply; exception
            // code 02 follows, and 01+83+02 = 0x86 gives LRC 0x7A.
            var error = new ModbusAscii(Encoding.ASCII.GetBytes(":0183027A\r\n"), MessageType.Response);
            Assert.Equal(2, Assert.IsType<ModbusError>(error.ModbusMessage).SlaveExceptionCode);
        }
    }
}
