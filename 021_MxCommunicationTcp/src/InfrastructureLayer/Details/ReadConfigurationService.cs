/*
 * Reads a device's configuration over Modbus TCP by borrowing a connection from the shared pool,
 * wrapping its transport in a Modbus IP master with the shared read and write timeouts, and
 * handing the search to a DeviceModbusConnection bound to the given slave address. The connection
 * goes back to the pool whether the read succeeds or fails. Each call logs its start, its end, its
 * elapsed time and any exception.
 */
using CommonMxCommunication;
using CommonMxCommunication.Communications;
using Adjustment.CommunicationManager;
using Configurer.CommonObjects.DeviceInfoClasses;
using Modbus.Device;
using Jalmenex.Common.Tools.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace MxCommunicationTcp.InfrastructureLayer.Details
{
    public class ReadConfigurationService
    {
        public async Task<Configurer.CommonObjects.ProjectClasses.Device> ReadConfigurationAsync(
            IPAddress ip, int ipPort, byte slaveAddress, string password, CancellationToken cancellationToken)
        {
            var type = GetType();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            JalmenexLogging.LogMethodStartingFinished(type, nameof(ReadConfigurationAsync), "", true);
            try
            {
                // This await sits in the outer try, so a failure to get a connection is logged and
                // rethrown without reaching the inner finally, and nothing is released.
                var connection = await CommunicationPool.GetTcpConnection(ip, ipPort);
                try
                {
                    var tcpMaster = ModbusIpMaster.CreateIp(connection.Transport);
                    // The timeouts are set on the transport before the master sends any request.
                    tcpMaster.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
                    tcpMaster.Transport.WriteTimeout = DeviceModbusConnection.ModbusWriteTimeout;
                    // The status list and the communication object are created fresh for each
                    // call, and the list is not read again after the search.
                    var listAdditionalStatuses = new List<AdditionalStatus>();
                    var mxCommunication =
                        new MxTcpDeviceCommunication(ip.ToString(), ipPort.ToString(), "", null);
                    var deviceModbusConnection =
                        new DeviceModbusConnection(tcpMaster, slaveAddress);
                    // Awaiting here, rather than returning the task, keeps the connection held
                    // until the search has finished.
                    return await deviceModbusConnection.FindConfigurationAsync(
                        mxCommunication, password, listAdditionalStatuses, cancellationToken);
                }
                finally
                {
                    CommunicationPool.ReleaseConnection(connection);
                }
            }
            catch (Exception ex)
            {
                JalmenexLogging.LogErrorException(type, nameof(ReadConfigurationAsync), "", ex);
                // A bare throw keeps the original stack trace, so the caller still gets the
                // failure after it has been logged.
                throw;
            }
            finally
            {
                JalmenexLogging.LogMethodStartingFinished(type, nameof(ReadConfigurationAsync), "", false);
                sw.Stop();
                JalmenexLogging.LogElapsedTime(type, nameof(ReadConfigurationAsync), sw.Elapsed);
            }
        }
    }
}
