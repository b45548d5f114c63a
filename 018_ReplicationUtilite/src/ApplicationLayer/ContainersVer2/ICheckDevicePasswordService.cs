/*
 * Checks a device's password protection over a Modbus connection and master: whether the device
 * asks for a password, and whether a given password is accepted. Both calls take a cancellation
 * token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Modbus.Device;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    public interface ICheckDevicePasswordService
    {
        Task<bool> CheckPassword(String password, IModbusConnection connection, IModbusMaster master, CancellationToken token);

        /// <summary>True when the device asks for a password.</summary>
        Task<Boolean> IsPasswordAccess(IModbusConnection connection, IModbusMaster master, CancellationToken token);
    }
}
