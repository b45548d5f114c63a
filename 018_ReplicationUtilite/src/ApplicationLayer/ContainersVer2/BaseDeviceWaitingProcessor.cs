/*
 * Waits until a device answers again, as a base for write processors. WaitForDevice wraps a
 * Wintellect AsyncEnumerator iterator in a Task. The iterator repeatedly creates a Modbus master
 * for the device and reads the device identification through it, and it returns the first master
 * whose read succeeds. A failed try disposes its master and waits 5000 ms. Once the try budget is
 * used up, the iterator throws CommunicationWithDeviceWasLostException. Subclasses pass the master
 * factory on each call, while the identification reader and the delay service are fixed at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon;
using Wintellect.Threading.AsyncProgModel;
using Jalmenex.MxProtocolCommon.Connections;

using ReplicationUtilite.ApplicationLayer.ContainersVer2;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    abstract class BaseDeviceWaitingProcessor
    {
        /// <summary>
        /// Total wait budget in milliseconds. Dividing it by the 5000 ms retry delay gives the try
        /// counter used in the loop.
        /// </summary>
        private const Int32 MaxTimeout = 120000;

        private readonly IReadDeviceIdentificationService _readDeviceIdentification;
        private readonly ITaskDelayService _taskDelayService;

        protected BaseDeviceWaitingProcessor(IReadDeviceIdentificationService readDeviceIdentification, ITaskDelayService taskDelayService)
        {
            _readDeviceIdentification = readDeviceIdentification;
            _taskDelayService = taskDelayService;
        }

        protected Task<IModbusMaster> WaitForDevice(IModbusConnection modbusConnection, Device device, IModbusMasterFactory masterFactory, CancellationToken token)
        {
            var ae = new AsyncEnumerator<IModbusMaster>();

            return Task.Factory.FromAsync(ae.BeginExecute, ar => ae.EndExecute(ar), WaitForDeviceAsync(ae, modbusConnection,
                device, masterFactory, token), null);
        }

        private IEnumerator<int> WaitForDeviceAsync(AsyncEnumerator<IModbusMaster> ae, IModbusConnection modbusConnection, Device device, IModbusMasterFactory masterFactory, CancellationToken token)
        {
            // 120000/5000 = 24. The check decrements after comparing with zero, so failures seen
            // with 24 down to 1 left each wait 5000 ms, and the failure seen at 0 throws. That
            // gives 25 tries and 24 delays: about two minutes, plus the time each try takes.
            var attempt = MaxTimeout/5000;

            while (true)
            {
                yield return masterFactory.CreateByDevice(device, token).WithAwaiter(ae);

                IModbusMaster master;

                // Any exception from creating the master counts as "not reachable yet" and falls
                // through to the retry, so a factory error never ends the loop by itself.
                try
                {
                    master = ae.GetTaskResult<IModbusMaster>();
                }
                catch (Exception)
                {
                    master = null;
                }

                if (master != null)
                {
                    yield return _readDeviceIdentification.ReadByModbus(master, modbusConnection, token).WithAwaiter(ae);

                    var identified = true;

                    try
                    {
                        // Only success matters here, and the identification value is discarded. On
                        // success the master becomes the result and passes to the caller. On
                        // failure it is disposed before the retry, so each failed try releases its
                        // own master.
                        ae.GetTaskResult<DomainLayer.DeviceIdentification>();
                        ae.Result = master;
                    }
                    catch (Exception)
                    {
                        identified = false;
                        master.Dispose();
                    }

                    if (identified)
                        yield break;
                }

                if (attempt-- <= 0)
                    throw new CommunicationWithDeviceWasLostException(Properties.Resources.DeviceWasLost);

                yield return _taskDelayService.Delay(5000, token).WithAwaiter(ae);
                // Surfaces any failure of the delay, so that failure ends the wait instead of
                // being skipped.
                ae.GetTaskResult();
            }
        }
    }
}
