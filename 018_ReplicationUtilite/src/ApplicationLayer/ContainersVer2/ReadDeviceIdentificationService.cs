/*
 * Reads a device's identification over Modbus as two string parameters, at 0xF000 and 0xF010, each
 * with length 16 and decoded by one shared StringConverter. ReadByModbus runs the iterator on an
 * AsyncEnumerator and exposes it as a Task through FromAsync. The iterator stores both strings in
 * ae.Result, which EndExecute returns as the task's result.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ReplicationUtilite.DomainLayer;
using Modbus.Device;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.DataConverters;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    public class ReadDeviceIdentificationService : IReadDeviceIdentificationService
    {
        public Task<DeviceIdentification> ReadByModbus(IModbusMaster master, IModbusConnection connection, CancellationToken token)
        {
            var ae = new AsyncEnumerator<DeviceIdentification>();
            return Task.Factory.FromAsync(
                ae.BeginExecute,
                ar => ae.EndExecute(ar),
                ReadDeviceIdentificationByModbus(ae, master, connection, token),
                null);
        }

        private static IEnumerator<int> ReadDeviceIdentificationByModbus(AsyncEnumerator<DeviceIdentification> ae, IModbusMaster master, IModbusConnection connection, CancellationToken token)
        {
            var stringConverter = new StringConverter(16);
            yield return connection.ReadParameter<string>(master, 0xF000, 16, stringConverter, token).WithAwaiter(ae);
            // The second read is issued only after the first completes, so the two requests never
            // overlap on the connection.
            var devValue = ae.GetTaskResult<string>();
            yield return connection.ReadParameter<string>(master, 0xF010, 16, stringConverter, token).WithAwaiter(ae);
            var verValue = ae.GetTaskResult<string>();
            ae.Result = new DeviceIdentification(devValue, verValue);
        }
    }
}
