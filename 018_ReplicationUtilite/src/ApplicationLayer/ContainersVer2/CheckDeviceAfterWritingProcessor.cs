/*
 * Runs a wrapped write processor and then confirms the device is still reachable. After the
 * wrapped Handle finishes, the inherited WaitForDevice loop waits until the device answers and
 * identifies. The master that loop returns is then disposed, because only reachability is being
 * checked. If the device never answers, the returned Task fails with
 * CommunicationWithDeviceWasLostException.
 */
using System.Threading;
using System.Threading.Tasks;
using Wintellect.Threading.AsyncProgModel;

using ReplicationUtilite.ApplicationLayer.ContainersVer2;
using Modbus.Device;
using Jalmenex.MxProtocolCommon;
using Jalmenex.MxProtocolCommon.Connections;
using System.Collections.Generic;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    sealed class CheckDeviceAfterWritingProcessor : BaseDeviceWaitingProcessor, IWriteProgramCommandProcessor
    {
        private readonly IModbusMasterFactory _masterFactory;
        private readonly IWriteProgramCommandProcessor _commandProcessor;

        public CheckDeviceAfterWritingProcessor(IReadDeviceIdentificationService readDeviceIdentification, ITaskDelayService taskDelayService, IModbusMasterFactory masterFactory, IWriteProgramCommandProcessor commandProcessor)
            : base(readDeviceIdentification, taskDelayService)
        {
            _masterFactory = masterFactory;
            _commandProcessor = commandProcessor;
        }

        #region IWriteProgramCommandProcessor Members

        public Task Handle(WriteProgramCommand command, CancellationToken token)
        {
            var ae = new AsyncEnumerator();

            return Task.Factory.FromAsync(ae.BeginExecute, ar => ae.EndExecute(ar), WriteThenWait(ae, command, _masterFactory, token), null);
        }

        #endregion

        private IEnumerator<int> WriteThenWait(AsyncEnumerator ae, WriteProgramCommand command, IModbusMasterFactory masterFactory, CancellationToken token)
        {
            yield return _commandProcessor.Handle(command, token).WithAwaiter(ae);
            // Rethrows a failure of the wrapped write, so the device check is skipped and the
            // error reaches the caller's Task.
            ae.GetTaskResult();

            yield return WaitForDevice(command.Connection, command.Device, masterFactory, token).WithAwaiter(ae);

            // Once WaitForDevice succeeds, this step owns the returned master. It is disposed
            // immediately because nothing more is sent through it.
            ae.GetTaskResult<IModbusMaster>().Dispose();
        }
    }
}
