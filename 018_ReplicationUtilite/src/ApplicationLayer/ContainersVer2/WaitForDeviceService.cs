/*
 * Waits for a device to answer again, with a time budget chosen by the caller. Wait repeatedly
 * asks the factory for a master and reads the device identification through it. It returns the
 * first master that identifies and disposes any master whose identification fails. Between failed
 * tries it waits 5000 ms through the delay service, and once ms/5000 retries are used up it throws
 * CommunicationWithDeviceWasLostException. The caller receives the returned master and must
 * dispose it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon;
using Wintellect.Threading.AsyncProgModel;
using System.Collections.Generic;
using Jalmenex.MxProtocolCommon.Connections;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    public class WaitForDeviceService : IWaitForDeviceService
    {
        private readonly IReadDeviceIdentificationService _readDeviceIdentification;
        private readonly IModbusMasterFactory _modbusMasterFactory;
        private readonly ITaskDelayService _taskDelayService;

        /// <summary>
        /// Internal constructor: instances are created within this assembly, and the creating code
        /// supplies all three collaborators.
        /// </summary>
        internal WaitForDeviceService(IReadDeviceIdentificationService readDeviceIdentification, IModbusMasterFactory modbusMasterFactory, ITaskDelayService taskDelayService)
        {
            _readDeviceIdentification = readDeviceIdentification;
            _modbusMasterFactory = modbusMasterFactory;
            _taskDelayService = taskDelayService;
        }

        #region IWaitForDeviceService Members

        /// <summary>
        /// ms defaults to 120000. It sets only how many times the loop retries, not a hard
        /// deadline, because the time each try takes is not counted.
        /// </summary>
        public Task<IModbusMaster> Wait(IModbusConnection modbusConnection, Device device, CancellationToken token, Int32 ms = 120000)
        {
            var ae = new AsyncEnumerator<IModbusMaster>();

            return Task.Factory.FromAsync(ae.BeginExecute, ar => ae.EndExecute(ar), Wait(ae, ms, modbusConnection, device, token), null);
        }

        #endregion

        private IEnumerator<int> Wait(AsyncEnumerator<IModbusMaster> ae, Int32 ms, IModbusConnection modbusConnection, Device device, CancellationToken token)
        {
            // Uses integer division. With ms = 12000 the counter is 2, so the failures are checked
            // at 2, 1 and 0, and the third failure throws after two delays. Any ms below 5000,
            // including 0 or a negative value, gives 0 or less, so the first failure throws with
            // no delay.
            var attempt = ms/5000;

            while (true)
            {
                yield return _modbusMasterFactory.CreateByDevice(device, token).WithAwaiter(ae);

                IModbusMaster master;

                // Factory errors are swallowed, so an unreachable device just uses up one try.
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
                        // The identification value itself is ignored. Reading it without an
                        // exception is what lets the master be returned.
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
                ae.GetTaskResult();
            }
        }
    }
}
