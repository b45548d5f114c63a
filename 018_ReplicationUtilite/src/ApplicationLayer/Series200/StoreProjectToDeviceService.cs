/*
 * Writes a project to a device in up to three phases, tracked on a 0–150 progress scale: a
 * firmware write when the device's reported version differs from the repository's, then the
 * deserialized parameter commands, then the user program frames. The work is written as Wintellect
 * AsyncEnumerator iterators. StoreByJalmenex wraps the outer iterator in a Task, and that iterator
 * runs ShouldStoreFirmware as a nested iterator. Firmware and program data both go through
 * StoreStreamToDeviceAsync on the thread pool. After a firmware write, a timer keeps calling
 * DiscoveryDevice until the device reports the same identity again. Progress from the worker
 * thread is posted through the captured SynchronizationContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using Expressions;
using ReplicationUtilite.ApplicationLayer.ContainersVer2;
using ReplicationUtilite.DomainLayer;
using ReplicationUtilite.Properties;
using TransportLevel;
using TransportLevel.Converters;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite.ApplicationLayer.Series200
{
    public sealed class StoreProjectToDeviceService
    {
        private readonly IResourcesRepository _resourcesRepo;
        private readonly Device _device;
        private readonly IMainPresenter _mainPresenter;
        private readonly IVerifyDeviceService _verificationController;
        private readonly SynchronizationContext _syncContext;
        private readonly ReadJalmenexDeviceIdentificationService _readJalmenexDeviceIdentification;

        public StoreProjectToDeviceService(IResourcesRepository resourcesRepo, Device device,
            IMainPresenter mainPresenter, SynchronizationContext syncContext)
        {
            _resourcesRepo = resourcesRepo;
            _device = device;
            _mainPresenter = mainPresenter;
            // Verification gets its own identification readers; _readJalmenexDeviceIdentification
            // is a separate instance used only by ShouldStoreFirmware.
            _verificationController = new VerifyDeviceService(resourcesRepo, new ReadDeviceIdentificationService(),
                new ReadJalmenexDeviceIdentificationService());
            _syncContext = syncContext;
            _readJalmenexDeviceIdentification = new ReadJalmenexDeviceIdentificationService();
        }

        public Task StoreByJalmenex(ITransmitter transmitter, CancellationToken cancellationToken)
        {
            var enumerator = new AsyncEnumerator();

            // FromAsync adapts the enumerator's BeginExecute/EndExecute pair so callers get a
            // Task, and a failure inside the iterator surfaces through EndExecute into that Task.
            return Task.Factory.FromAsync(
                (cb, state) => enumerator.BeginExecute(StoreToDeviceAsync(enumerator, transmitter,
                    _mainPresenter, new JalmenexParametersController(_device), cancellationToken), cb, state),
                enumerator.EndExecute, null);
        }


        IEnumerator<int> StoreToDeviceAsync(AsyncEnumerator ae, ITransmitter transmitter, IMainPresenter mainPresenter,
            IJalmenexParametersController parametersController, CancellationToken cancellationToken)
        {
            // The 150-point scale splits into three 50-point phases: firmware 0–50, parameter
            // commands 50–100, program frames 100–150; if no firmware is written the bar jumps
            // straight to 50.
            mainPresenter.ProgressMaxValue = 150;
            mainPresenter.ProgressCurrentValue = 0;

            using (Stream parametersStream = _resourcesRepo.GetParametersStream())
            using (var framesStream = new MemoryStream(_resourcesRepo.GetUserProgramStream()))
            {
                try
                {
                    // ShouldStoreFirmware runs as a nested enumerator whose completion callback is
                    // ae.End(). Yielding 1 suspends this iterator until that one callback arrives,
                    // and EndExecute then rethrows anything the nested run threw, so the store
                    // stops before any command is sent.
                    var ae1 = new AsyncEnumerator();
                    ae1.BeginExecute(ShouldStoreFirmware(ae1, transmitter, mainPresenter, parametersController, cancellationToken),
                        ae.End(), null);
                    yield return 1;
                    ae1.EndExecute(ae.DequeueAsyncResult());

                    mainPresenter.ProgressCurrentValue = 50;

                    // The port is opened again here because ShouldStoreFirmware closes it after
                    // writing firmware.
                    transmitter.OpenPort();

                    var formatter = new BinaryFormatter();
                    // The parameters stream holds a BinaryFormatter-serialized command list; a
                    // payload of any other type fails at this cast.
                    var commands = (IList<BaseCommunicationCommand>) formatter.Deserialize(parametersStream);

                    // num counts every command, but only BaseAsyncCommunicationCommand items are
                    // executed. Example with four async commands: num is 4, and (int)(i*50f/4)
                    // added to 50 moves the bar to 62, 75, 87 and 100.
                    int num = commands.Count;
                    int i = 0;
                    int startPosition = mainPresenter.ProgressCurrentValue;
                    foreach (var command in commands.OfType<BaseAsyncCommunicationCommand>())
                    {
                        // Cancellation is checked once per command, so a command already in flight
                        // is not interrupted by this check.
                        cancellationToken.ThrowIfCancellationRequested();
                        mainPresenter.ProgressCurrentValue = startPosition + (int)((++i)*50f/num);
                        yield return
                            command.ExecuteAsync(transmitter, _device.Protocol, _device.Address).WithAwaiter(ae);
                        // The value is discarded; this call observes each command's outcome before
                        // the next one starts, so commands run strictly one after another.
                        ae.GetTaskResult();
                    }

                    mainPresenter.ProgressCurrentValue = 100;
                    // Program frames advance the bar from 100 toward 150.
                    yield return StoreStreamToDeviceAsync(framesStream, mainPresenter, transmitter, cancellationToken).WithAwaiter(ae);
                    ae.GetTaskResult();
                }
                finally
                {
                    // The finally releases the port on success, failure or cancellation alike.
                    TryCloseTransmitterPort(transmitter);
                }
            }
        }

        /// <summary>
        /// Swallows every close error, so a failing ClosePort inside a finally cannot replace the
        /// exception that is already propagating.
        /// </summary>
        private static void TryCloseTransmitterPort(ITransmitter transmitter)
        {
            try
            {
                transmitter.ClosePort();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares the device's reported version with the repository firmware version. On a
        /// mismatch it writes parameter 53570 as "0", streams the firmware, closes the port and
        /// waits for the device to come back with the same identity.
        /// </summary>
        private IEnumerator<int> ShouldStoreFirmware(AsyncEnumerator ae, ITransmitter transmitter,
            IMainPresenter mainPresenter, IJalmenexParametersController parametersController, CancellationToken token)
        {
            var jalmenexProtocol = new JalmenexProtocol();
            transmitter.OpenPort();
            yield return _readJalmenexDeviceIdentification.Read(jalmenexProtocol, transmitter, parametersController,
                token).WithAwaiter(ae);
            // The identity is captured before any write so that DiscoveryDevice can later compare
            // the restarted device against it.
            DeviceIdentification originalDevice = ae.GetTaskResult<DeviceIdentification>();
            try
            {
                // Matching versions end the iterator with nothing written. Only
                // DeviceVersionException leads on to the write; an ArgumentException from an
                // unparsable version propagates and fails the store.
                originalDevice.CheckVersion(_resourcesRepo.GetFirmwareVersion());
                yield break;
            }
            catch (DeviceVersionException)
            {
            }

            var parameter = new JalmenexParameter(53570, ByteValueConverter.Instance, false)
            {
                Value = "0"
            };
            var command = new WriteParameterCommand(parameter, string.Empty);
            yield return command.ExecuteAsync(transmitter, _device.Protocol, _device.Address).WithAwaiter(ae);
            ae.GetTaskResult();

            // Firmware is streamed with the same length-prefixed framing as program frames, and
            // the port is closed in the finally whether or not the write succeeded.
            using (Stream stream = _resourcesRepo.GetFirmwareStream())
            {
                yield return StoreStreamToDeviceAsync(stream, mainPresenter, transmitter, token).WithAwaiter(ae);
                try
                {
                    ae.GetTaskResult();
                }
                finally
                {
                    TryCloseTransmitterPort(transmitter);
                }
            }

            // taskSource completes once: with true when the device is rediscovered, with an
            // exception when a discovery attempt faults, or as cancelled by the action handed to
            // Delay. TrySet calls let the timeout and the polling race without throwing.
            var taskSource = new TaskCompletionSource<bool>();
            TimerCallback callback = null;
            Timer timer = null;
            ExtensionMethods.Delay(TaskScheduler.Default, 30000, token, () => taskSource.TrySetCanceled());

            // The timer fires once after 5000 ms, and each attempt that finishes with false
            // re-arms it for 1000 ms later, so attempts never overlap. Example: a device that
            // answers on the third try is polled at about 5 s, 6 s and 7 s, plus each attempt's
            // own duration. The callback ignores its state argument.
            using (timer = new Timer(callback = param0 =>
            {
                Task<bool> task = ExtensionMethods.FromAsyncEnumerator<bool>(ae, enumerator =>
                    DiscoveryDevice(enumerator, originalDevice, transmitter, jalmenexProtocol, parametersController, token));

                task.ContinueWith(t =>
                {
                    if (t.Result)
                        taskSource.TrySetResult(true);
                    else
                    {
                        try
                        {
                            // The null check and the ObjectDisposedException catch cover a
                            // continuation that runs after the using block has disposed the timer,
                            // for example when the timeout has already ended the wait.
                            if (timer != null)
                                timer.Change(1000, Timeout.Infinite);
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                    }
                },  TaskContinuationOptions.OnlyOnRanToCompletion);

                task.ContinueWith(t => taskSource.TrySetException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            },
                taskSource, 5000, Timeout.Infinite))
            {
                yield return taskSource.Task.WithAwaiter(ae);
                try
                {
                    ae.GetTaskResult();
                }
                catch (OperationCanceledException)
                {
                    throw new DeviceNotDiscoveredException(Resources.DeviceWasNotDefined);
                }
            }
        }

        /// <summary>
        /// Runs one discovery attempt. If the port cannot be opened it returns without setting
        /// Result, so the timer simply tries again. ErrorParameterException,
        /// InvalidOperationException and DeviceVersionException from verification are swallowed;
        /// any other exception is rethrown and faults the polling.
        /// </summary>
        private IEnumerator<int> DiscoveryDevice(AsyncEnumerator<bool> ae,
           DeviceIdentification deviceIdentification,
           ITransmitter transmitter, JalmenexProtocol jalmenexProtocol, IJalmenexParametersController parametersController,
           CancellationToken token)
        {
            try
            {
                transmitter.OpenPort();
            }
            catch (IOException)
            {
                yield break;
            }
            yield return _verificationController.VerifyByJalmenex(_device, jalmenexProtocol, transmitter, parametersController,
                token).WithAwaiter(ae);
            try
            {
                ae.GetTaskResult();
            }
            catch (Exception ex)
            {
                if (!(ex is ErrorParameterException || ex is InvalidOperationException
                    || ex is DeviceVersionException))
                {
                    throw;
                }
            }
            finally
            {
                TryCloseTransmitterPort(transmitter);
                // Result is set even while an exception is being rethrown. IsSameDevice compares
                // only DevValue, so the check passes after the firmware has changed the version.
                ae.Result = deviceIdentification.IsSameDevice(_device.Identification);
            }
        }



        /// <summary>
        /// Streams length-prefixed frames: each frame is a UInt32 byte count (BinaryReader,
        /// little-endian) followed by that many bytes. Reading stops at the EndOfStreamException
        /// raised when no further length prefix can be read, so an empty stream sends nothing and
        /// never reaches the division below. The work runs on the default scheduler, so progress is
        /// posted through _syncContext.
        /// </summary>
        private Task StoreStreamToDeviceAsync(Stream stream, IMainPresenter mainPresenter, ITransmitter communication,
            CancellationToken cancellationToken)
        {
            ushort loaderDeviceVersion = _resourcesRepo.GetLoaderDeviceVersion();
            ushort loaderVersion = _resourcesRepo.GetLoaderVersion();

            return Task.Factory.StartNew(() =>
            {
                try
                {
                    int length = (int) stream.Length;
                    var reader = new BinaryReader(stream);

                    int startPosition = mainPresenter.ProgressCurrentValue;

                    while (true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        uint frameLength = reader.ReadUInt32();
                        var frame = new List<byte>(reader.ReadBytes((int) frameLength));
                        int position = (int) reader.BaseStream.Position;
                        // Example: the phase starts at 100 with a 2000-byte stream, and a frame
                        // ending at byte 1000 moves the bar to 100 + 1000*50/2000 = 125.
                        _syncContext.Post(
                            param0 => mainPresenter.ProgressCurrentValue = startPosition + ((position*50)/length), null);

                        byte[] bytes = LoaderProtocol.Encode(frame).ToArray();
                        // Each encoded frame is sent up to three times, and only an empty reply
                        // causes a resend. The first non-empty reply is decoded and either
                        // accepted, which breaks out of the loop, or turned into an error; three
                        // empty replies throw.
                        for (int i = 0; i < 3; i++)
                        {
                            IList<byte> receivedBytes = communication.Transmite(bytes, 0x55);
                            if (receivedBytes.Count > 0)
                            {
                                try
                                {
                                    LoaderProtocol.Decode(receivedBytes);
                                }
                                catch (LoaderProtocolException ae)
                                {
                                    // A decode failure is reported as a loader device version
                                    // mismatch first, then as a loader version mismatch, and
                                    // otherwise as a generic error; each branch aborts the whole
                                    // transfer.
                                    if (loaderDeviceVersion != ae.LoaderDeviceVersion)
                                    {
                                        throw new InvalidOperationException(
                                            string.Format(Resources.String3,
                                                ae.LoaderDeviceVersion, loaderDeviceVersion));
                                    }
                                    if (loaderVersion != ae.LoaderVersion)
                                    {
                                        throw new InvalidOperationException(
                                            string.Format(Resources.String4,
                                                ae.LoaderVersion, loaderVersion));
                                    }
                                    throw new InvalidOperationException(Resources.String5);
                                }
                                break;
                            }
                            if (i == 2)
                            {
                                throw new InvalidOperationException(Resources.String6);
                            }
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                }
            }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default);
        }
    }
}
