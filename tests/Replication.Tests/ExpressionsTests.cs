using System;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Expressions;
using Expressions.Commands;
using JalmenexDevice;
using TransportLevel;
using TransportLevel.Converters;
using Xunit;

namespace Replication.Tests
{
    /// <summary>
    /// The project's parameter commands (015) and the Jalmenex transport (041) against the
    /// Jalmenex device stand-in at address 1; address 9 stays silent.
    /// </summary>
    public class ExpressionsTests
    {
        private static readonly JalmenexProtocol Protocol = new JalmenexProtocol();

        /// <summary>
        /// A parameter is addressed by the protocol's hash of its name. Its starting value is often
        /// text that the converter turns into the device's type.
        /// </summary>
        private static JalmenexParameter Parameter(string name, IValueConverter converter, object value = null) =>
            new JalmenexParameter(Protocol.GetHash(name), converter, false) {Value = value};

        /// <summary>
        /// Task.Wait wraps the task's fault in an AggregateException. This helper waits up to 10 s
        /// and returns the single inner exception.
        /// </summary>
        private static Exception Failure(Task task) =>
            Assert.Throws<AggregateException>(() => task.Wait(10000)).InnerExceptions.Single();

        private static void Run(Action<ITransmitter, JalmenexDeviceStandIn> test)
        {
            using (var line = new Line())
            using (var device = new JalmenexDeviceStandIn(line.Write("device.txt", "dev " + Line.Hex("MK110-22"), "r.oe 00")))
            {
                device.StartSerial(line.Device);
                var transmitter = new SerialPortTransmitter(new SerialPort(line.Master, 9600));
                transmitter.OpenPort();
                try
                {
                    test(transmitter, device);
                }
                finally
                {
                    transmitter.ClosePort();
                }
            }
        }

        [Fact]
        public void WriteParameterCommandStoresTheValueAndReadsBackTheAnswer() => Run((transmitter, device) =>
        {
            var parameter = Parameter("r.oe", ByteValueConverter.Instance, "1");
            Assert.True(new WriteParameterCommand(parameter, "r.oe was not written").ExecuteAsync(transmitter, Protocol, 1).Wait(10000));
            // After the answer, the value is the converted byte 1 rather than the text "1".
            Assert.Equal((byte) 1, parameter.Value);
            Assert.Equal(new byte[] {1}, device.Value("r.oe"));

            // At address 9 nothing answers, and the command fails with the message it was given.
            var silent = Failure(new WriteParameterCommand(Parameter("r.oe", ByteValueConverter.Instance, "2"), "r.oe was not written").ExecuteAsync(transmitter, Protocol, 9));
            Assert.Equal("r.oe was not written", silent.Message);
            // A name the device does not know comes back as an ErrorParameterException with
            // UnknownParameter, wrapped inside the command's own exception.
            var refused = Failure(new WriteParameterCommand(Parameter("nope", ByteValueConverter.Instance, "2"), "nope was not written").ExecuteAsync(transmitter, Protocol, 1));
            Assert.Equal(ErrorCodes.UnknownParameter, Assert.IsType<ErrorParameterException>(refused.InnerException).CodeError);
        });

        [Fact]
        public void WriteWithoutRequiredAnswerEndsQuietlyWhenNothingAnswers() => Run((transmitter, device) =>
        {
            var parameter = Parameter("r.oe", ByteValueConverter.Instance, "3");
            // Without an answer the command still completes, but the value stays the unconverted
            // text "3" and the device keeps 0.
            Assert.True(new WriteParameterWithoutAnswerCommand(parameter, "r.oe was not written").ExecuteAsync(transmitter, Protocol, 9).Wait(10000));
            Assert.Equal("3", parameter.Value);
            Assert.Equal(new byte[] {0}, device.Value("r.oe"));

            Assert.True(new WriteParameterWithoutAnswerCommand(parameter, "r.oe was not written").ExecuteAsync(transmitter, Protocol, 1).Wait(10000));
            // When the device at address 1 answers, the value becomes byte 3, just as with the
            // command that requires an answer.
            Assert.Equal((byte) 3, parameter.Value);
            Assert.Equal(new byte[] {3}, device.Value("r.oe"));
        });

        [Fact]
        public void ReadAndCheckAcceptsAnAllowedValueOnlyAndReportsASilentDevice() => Run((transmitter, device) =>
        {
            using (var ui = new UiThread())
            {
                Task Check(int address, params string[] allowed) =>
                    ui.Run(() => new ReadAndCheckParameterCommand(Parameter("dev", StringValueConverter.Instance), allowed, "Another device").ExecuteAsync(transmitter, Protocol, address));

                // The device reports MK110-22 and the allowed "mk110-22" matches it, so the check
                // ignores case.
                Assert.True(Check(1, "TRM-1", "mk110-22").Wait(10000));
                // A list without the device's name fails with the text passed to the command.
                Assert.Equal("Another device", Failure(Check(1, "TRM-1")).Message);
                // A silent device fails with a fixed message meaning "could not read the
                // parameter", not with the text passed to the command.
                Assert.Equal("Не удалось прочитать параметр", Failure(Check(9, "MK110-22")).Message);
            }
        });

        [Fact]
        public void DamagedAnswersAndRefusedLoaderFramesAreErrors() => Run((transmitter, device) =>
        {
            var hash = Protocol.GetHash("dev");
            var answer = transmitter.Transmite(Protocol.CodeInData(hash, null, false, -1, 1, StringValueConverter.Instance, ReadWriteMode.Read), 13);
            Assert.Equal("MK110-22", StringValueConverter.Instance.ConvertTo(Protocol.DecodeOutData(answer, hash, false)));
            var damaged = answer.ToArray();
            // Flipping one bit of the byte before the last makes decoding refuse the answer. An
            // intact answer is also refused when decoded against the hash of another parameter.
            damaged[damaged.Length - 2] ^= 1;
            Assert.Throws<InvalidOperationException>(() => Protocol.DecodeOutData(damaged, hash, false));
            Assert.Throws<InvalidOperationException>(() => Protocol.DecodeOutData(answer, Protocol.GetHash("ver"), false));

            // A frame at offset 4 of an empty program leaves a gap: the loader refuses it with its versions.
            LoaderProtocol.Decode(transmitter.Transmite(LoaderProtocol.Encode(new byte[] {0, 0, 0, 0, 7}.ToList()), LoaderProtocol.EndByte));
            var refused = Assert.Throws<LoaderProtocolException>(() =>
                LoaderProtocol.Decode(transmitter.Transmite(LoaderProtocol.Encode(new byte[] {0, 0, 0, 4, 7}.ToList()), LoaderProtocol.EndByte)));
            Assert.Equal(device.LoaderDeviceVersion, refused.LoaderDeviceVersion);
            Assert.Equal(device.LoaderVersion, refused.LoaderVersion);
            // The refused frame changed nothing, so the program still holds the one byte, 7,
            // written by the first frame.
            Assert.Equal(new byte[] {7}, device.UserProgram);
        });
    }
}
