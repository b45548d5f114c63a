/*
 * Waits for a device to answer and then writes the user program to it. The inherited WaitForDevice
 * loop returns an identified master. A new WriteProgramCommand carrying that master goes to the
 * wrapped processor, and the master is disposed once the write finishes. A final 5000 ms pause
 * ends the task. If the device never identifies, the task fails before any write is tried.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon;
using Jalmenex.MxProtocolCommon.Connections;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    sealed class WaitForDeviceThenWriteProcessor : BaseDeviceWaitingProcessor, IWriteProgramCommandProcessor
    {
        private readonly IModbusMasterFactory _masterFactory;
        private readonly IWriteProgramCommandProcessor _writeUserProgramProcessor;

        public WaitForDeviceThenWriteProcessor(IModbusMasterFactory masterFactory, IReadDeviceIdentificationService readDeviceIdentification, ITaskDelayService taskDelayService, IWriteProgramCommandProcessor writeUserProgramProcessor)
            : base(readDeviceIdentification, taskDelayService)
        {
            // Fails fast at construction; otherwise a missing processor would only surface when
            // the write step runs.
            if (writeUserProgramProcessor == null)
                throw new ArgumentNullException("writeUserProgramProcessor");

            _masterFactory = masterFactory;
            _writeUserProgramProcessor = writeUserProgramProcessor;
        }

        #region IWriteProgramCommandProcessor Members

        public Task Handle(WriteProgramCommand command, CancellationToken token)
        {
            var ae = new AsyncEnumerator<Modbus.Device.IModbusMaster>();

            return Task.Factory.FromAsync(ae.BeginExecute, ar => ae.EndExecute(ar), WaitForDeviceThenWrite(ae, command.Connection,
                command.Device, _masterFactory, command.Password, token), null);
        }

        #endregion

        private IEnumerator<int> WaitForDeviceThenWrite(AsyncEnumerator<Modbus.Device.IModbusMaster> ae, IModbusConnection modbusConnection, Device device, IModbusMasterFactory masterFactory, String password, CancellationToken token)
        {
            yield return WaitForDevice(modbusConnection, device, masterFactory, token).WithAwaiter(ae);
            // The using block disposes the master even if the write fails, because an exception
            // leaving the block inside the iterator still runs its finally.
            using (IModbusMaster master = ae.GetTaskResult<IModbusMaster>())
            {
                // A new command is built because the incoming one may have no Master, and the
                // write processor requires one. The password is carried over unchanged.
                yield return _writeUserProgramProcessor.Handle(new WriteProgramCommand(modbusConnection, device, password, master), token).WithAwaiter(ae);
                ae.GetTaskResult();
            }

            // The pause comes after the master is released and before the task completes. Anything
            // chained after this processor therefore starts at least 5000 ms after the write.
            yield return ExtensionMethods.Delay(TaskScheduler.Default, 5000, token).WithAwaiter(ae);
            ae.GetTaskResult();
        }
    }
}
