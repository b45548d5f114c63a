/*
 * Decides for each command whether the device needs new firmware before its user program is
 * written. It compares the firmware version from the resources repository with the one in
 * command.DeviceIdentification. If they differ, it writes the firmware through a newly created
 * master, pauses 5000 ms, and hands the original command to the wait-for-device processor. If they
 * match, it writes the user program directly through a new master. Each master created here is
 * disposed as soon as its write finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Wintellect.Threading.AsyncProgModel;

using ReplicationUtilite.ApplicationLayer.Temp;
using Jalmenex.MxProtocolCommon;
using Modbus.Device;
using ReplicationUtilite.ApplicationLayer.ContainersVer2;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    sealed class WriteFirmwareProcessor : IWriteProgramCommandProcessor
    {
        private readonly IResourcesRepository _resourcesRepo;
        private readonly IModbusMasterFactory _masterFactory;
        private readonly IWriteFileByModbusService _writeFileByModbusService;
        private readonly IMainPresenter _mainPresenter;

        /// <summary>
        /// Two processors supplied by the caller: one runs after a firmware write, the other does
        /// the direct user-program write when the versions already match.
        /// </summary>
        private readonly IWriteProgramCommandProcessor _writeUserProgramProcessor;
        private readonly IWriteProgramCommandProcessor _waitForDeviceProcessor;

        public WriteFirmwareProcessor(IResourcesRepository resourcesRepo, IModbusMasterFactory masterFactory, IWriteFileByModbusService writeFileByModbusService, IMainPresenter mainPresenter, IWriteProgramCommandProcessor waitForDeviceProcessor, IWriteProgramCommandProcessor writeUserProgramProcessor)
        {
            // Every collaborator is required, so a missing one fails at construction rather than
            // partway through a device write.
            if (resourcesRepo == null)
                throw new ArgumentNullException("resourcesRepo");

            if (masterFactory == null)
                throw new ArgumentNullException("masterFactory");

            if (writeFileByModbusService == null)
                throw new ArgumentNullException("writeFileByModbusService");

            if (mainPresenter == null)
                throw new ArgumentNullException("mainPresenter");

            if (waitForDeviceProcessor == null)
                throw new ArgumentNullException("waitForDeviceProcessor");

            if (writeUserProgramProcessor == null)
                throw new ArgumentNullException("writeUserProgramProcessor");

            _resourcesRepo = resourcesRepo;
            _masterFactory = masterFactory;
            _writeFileByModbusService = writeFileByModbusService;
            _mainPresenter = mainPresenter;
            _waitForDeviceProcessor = waitForDeviceProcessor;
            _writeUserProgramProcessor = writeUserProgramProcessor;
        }

        #region IWriteProgramCommandProcessor Members

        public Task Handle(WriteProgramCommand command, CancellationToken token)
        {
            var ae = new AsyncEnumerator();

            return Task.Factory.FromAsync(ae.BeginExecute, ar => ae.EndExecute(ar), ShouldStoreFirmware(ae, command, token), null);
        }

        #endregion

        private System.Collections.Generic.IEnumerator<int> ShouldStoreFirmware(AsyncEnumerator ae, WriteProgramCommand command, CancellationToken token)
        {
            // The check is inside the iterator, so this exception is raised when the enumerator
            // first runs, not when Handle creates it.
            if (command.DeviceIdentification == null)
                throw new ArgumentNullException("command.DeviceIdentification");

            // new Version throws if either string is not a valid version, so malformed data stops
            // the work before any device call is made.
            var resourcesRepoVersion = new Version(_resourcesRepo.GetFirmwareVersion());
            var deviceVersion = new Version(command.DeviceIdentification.VerValue.ToString());

            if (!deviceVersion.Equals(resourcesRepoVersion))
            {
                yield return _masterFactory.CreateByDevice(command.Device, token).WithAwaiter(ae);

                using (IModbusMaster master = ae.GetTaskResult<IModbusMaster>())
                {
                    yield return _writeFileByModbusService.WriteFirmware(master, command.Connection, command.Password, _mainPresenter, token).WithAwaiter(ae);
                    ae.GetTaskResult();
                }

                // The next processor starts only after the master has been released and 5000 ms
                // have passed.
                yield return ExtensionMethods.Delay(TaskScheduler.Default, 5000, token).WithAwaiter(ae);
                ae.GetTaskResult();

                // Passes on the original command, with its DeviceIdentification and whatever
                // Master it carried, rather than a command holding the disposed master.
                yield return _waitForDeviceProcessor.Handle(command, token).WithAwaiter(ae);
                ae.GetTaskResult();
            }
            else
            {
                yield return _masterFactory.CreateByDevice(command.Device, token).WithAwaiter(ae);

                using (IModbusMaster master = ae.GetTaskResult<IModbusMaster>())
                {
                    // A new command carries the fresh master, because the user-program processor
                    // rejects a command without one. DeviceIdentification is not copied into it.
                    yield return _writeUserProgramProcessor.Handle(new WriteProgramCommand(command.Connection, command.Device, command.Password, master), token).WithAwaiter(ae);
                    ae.GetTaskResult();
                }
            }
        }
    }
}
