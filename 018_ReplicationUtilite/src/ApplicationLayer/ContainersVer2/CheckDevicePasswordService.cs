/*
 * Checks a password by calling ReadFile through the connection with that password. A successful
 * read gives true, and a CryptographicException gives false. IOException,
 * InvalidOperationException and TimeoutException are rewrapped as InvalidOperationException with
 * the device-offline message. IsPasswordAccess runs the same check with String.Empty and negates
 * the result, so it is true exactly when that read is rejected with a CryptographicException.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Wintellect.Threading.AsyncProgModel;
using Jalmenex.MxProtocolCommon.Connections;
using Modbus.Data;
using Modbus.Device;
using System.Collections.Generic;
using Jalmenex.MxProtocolCommon;
using TransportLevel;
using ReplicationUtilite.Properties;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    public sealed class CheckDevicePasswordService : ICheckDevicePasswordService
    {
        public Task<bool> CheckPassword(String password, IModbusConnection connection, IModbusMaster master, CancellationToken token)
        {
            var ae = new AsyncEnumerator<Boolean>();

            return Task.Factory.FromAsync(ae.BeginExecute, ar => ae.EndExecute(ar), ChackPasswordAsync(ae, password, connection, master, token), null);
        }

        public Task<Boolean> IsPasswordAccess(IModbusConnection connection, IModbusMaster master, CancellationToken token)
        {
            var ae = new AsyncEnumerator<Boolean>();

            // If the check faults, t.Result throws an AggregateException inside the continuation,
            // so the returned task faults as well.
            return Task.Factory.FromAsync(ae.BeginExecute, ar => ae.EndExecute(ar), ChackPasswordAsync(ae, String.Empty, connection, master, token), null).ContinueWith(t => !t.Result, TaskContinuationOptions.ExecuteSynchronously);
        }

        private static IEnumerator<int> ChackPasswordAsync(AsyncEnumerator<Boolean> ae, String password, IModbusConnection connection, IModbusMaster master, CancellationToken token)
        {
            yield return connection.ReadFile(master, 1, password, token).WithAwaiter(ae);

            try
            {
                ae.GetTaskResult();
                ae.Result = true;

                // Leaves the iterator before the false assignment at the end. That assignment runs
                // only when the empty CryptographicException catch has swallowed the error.
                yield break;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
            }
            catch (Exception exc)
            {
                // Connection-level failures are rewrapped with the original as the inner
                // exception. Any other exception is rethrown with its stack intact.
                if (exc is IOException || exc is InvalidOperationException || exc is TimeoutException)
                    throw new InvalidOperationException(Resources.DeviceOfflineReconnectAndRepeatOperation, exc);

                throw;
            }

            ae.Result = false;
        }
    }
}
