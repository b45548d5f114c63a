/*
 * Waits on a Modbus connection for a device and returns a Modbus master; the ms parameter defaults
 * to 120000.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Modbus.Device;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    public interface IWaitForDeviceService
    {
        Task<IModbusMaster> Wait(IModbusConnection modbusConnection, Device device, CancellationToken token, Int32 ms = 120000);
    }
}
