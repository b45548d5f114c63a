/*
 * Talks to one HART device over a pooled serial connection. The base class's read, write and
 * online-check cycles call ReadParameter and WriteParameter here. Each of these first runs Connect
 * (command 0) while the long address is still unknown, then sends its command through WithMaster.
 * WithMaster holds this device's semaphore and one pooled connection for the whole job.
 * SharedReadBuffer is cleared on connect, at the start of each read cycle and after each
 * successful write. After deserialization, OnDeserialized rebuilds the semaphore and the buffer,
 * which are not data members.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using Communication.HartLite;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.CommonConfiguration.Communications;

namespace CommonFileConfigurationCommunication.Communications
{
    /// <summary>
    /// A HART device of a configuration file. Its polling address is the settings' address; the
    /// long address that every other command needs comes from the device's command 0 answer.
    /// Parameters read in one cycle share the answers of their commands.
    /// </summary>
    [DataContract(IsReference = true)]
    public class DeviceHartCommunication : DeviceFileCommunication
    {
        [DataMember]
        private readonly SerialPortDeviceCommunicationSettings _settings;

        /// <summary>
        /// Not a data member, and deserialization runs no field initializers, so OnDeserialized
        /// creates it again.
        /// </summary>
        private SemaphoreSlim _line = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The base address text joins the polling address and the port: Address "1" with
        /// SerialPort "COM3" gives "1 (COM3)", the text DeviceOfflineException carries.
        /// </summary>
        public DeviceHartCommunication(string protocolName, SerialPortDeviceCommunicationSettings settings, IReadOnlyDictionary<string, IDeviceService> services)
            : base(protocolName, $"{settings.Address} ({settings.SerialPort})", services)
        {
            _settings = settings;
        }

        /// <summary>
        /// byte.Parse throws when the settings' address is not a number from 0 to 255.
        /// </summary>
        public ShortAddress ShortAddress => new ShortAddress(byte.Parse(_settings.Address));

        /// <summary>
        /// Null until Connect succeeds; being a data member, a restored project keeps it and skips
        /// command 0 on its first read.
        /// </summary>
        [DataMember]
        public LongAddress LongAddress { get; private set; }

        public SharedReadBuffer SharedReadBuffer { get; private set; } = new SharedReadBuffer();

        public override ICommunicationSettings GetCommunicationSettings() =>
            new SerialCommunicationSettings
            {
                Title = ProtocolName, Address = _settings.Address, BaudRate = _settings.BaudRate, DataBits = _settings.DataBits,
                Parity = _settings.Parity, StopBits = _settings.StopBits, Port = _settings.SerialPort
            };

        /// <summary>Polls the device with command 0 and takes its long address from the answer.</summary>
        public override async Task<DeviceOnlineStatus> CheckIsOnline()
        {
            // Any exception from connecting, including DeviceOfflineException when the master does
            // not open, counts as offline.
            try
            {
                await Connect();
            }
            catch (System.Exception)
            {
                return DeviceOnlineStatus.Offline;
            }
            // Answering command 0 alone means online unless the file names online-check
            // parameters; then the base check reads them and the conflict parameters too.
            return GetService<Services.OnlineCheckService>()?.OnlineCheckParameters?.Any() == true
                ? await base.CheckIsOnline()
                : DeviceOnlineStatus.Online;
        }

        private Task Connect()
        {
            // Clears earlier answers, so the command 0 answer and the reads that follow are fresh.
            SharedReadBuffer.Reset();
            return WithMaster(async master =>
            {
                // Command 0 goes to the polling address alone, hence no long address; its answer
                // fills Command0Buffer.
                await new HartCommand0Communication().ReadData(master, ShortAddress, null, HartParameter.DeviceId, SharedReadBuffer.Command0Buffer);
                var identity = SharedReadBuffer.Command0Buffer;
                // Uses the first two bytes of DeviceType, so the answer must hold at least two.
                LongAddress = new LongAddress(identity.DeviceType[0], identity.DeviceType[1], identity.DeviceId);
            });
        }

        /// <summary>Runs a job with a HART master on the pooled serial connection, one job at a time.</summary>
        private async Task WithMaster(System.Func<HartCommunicationLite, Task> job)
        {
            // Waits without timeout; a second job on this device waits here until the first has
            // released the connection.
            await _line.WaitAsync();
            var connection = CommunicationPool.GetSerialPortConnection(_settings.SerialPort, _settings.BaudRate, _settings.Parity, _settings.DataBits, _settings.StopBits);
            var master = new HartCommunicationLite(connection.Transport);
            try
            {
                // An open failure throws, but the finally block still closes the master and
                // returns the connection.
                if (master.Open() != OpenResult.Success)
                    throw new DeviceOfflineException(Address);
                await job(master);
            }
            finally
            {
                master.Close();
                CommunicationPool.ReleaseConnection(connection);
                _line.Release();
            }
        }

        protected override async Task<object> ReadParameter(Parameter parameter)
        {
            if (LongAddress == null)
                await Connect();
            object value = null;
            // The cast throws when a parameter's communication parameters are not HART ones; the
            // value escapes the lambda through the captured local.
            await WithMaster(async master => value = await ((HartParameterCommunication) parameter.CommunicationParameters)
                .ReadData(master, ShortAddress, LongAddress, SharedReadBuffer, parameter.Value));
            return value;
        }

        /// <summary>A write makes the answers read so far stale.</summary>
        protected override async Task WriteParameter(Parameter parameter)
        {
            if (LongAddress == null)
                await Connect();
            await WithMaster(master => ((HartParameterCommunication) parameter.CommunicationParameters)
                .WriteData(master, ShortAddress, LongAddress, SharedReadBuffer, parameter.Value));
            // The write may change values that earlier answers hold, so the next read asks the
            // device again.
            SharedReadBuffer.Reset();
        }

        /// <summary>A read cycle starts from fresh command answers.</summary>
        protected override void StartReading() => SharedReadBuffer.Reset();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _line = new SemaphoreSlim(1, 1);
            SharedReadBuffer = new SharedReadBuffer();
        }
    }
}
