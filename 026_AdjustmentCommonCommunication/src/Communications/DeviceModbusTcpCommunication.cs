/*
 * Runs Modbus TCP to one IP endpoint and works like the serial link. Each write, read or online
 * check awaits the pooled TCP connection, creates an IP master on its transport with fixed read
 * and write timeouts, runs the base helper and releases the connection in finally. The online
 * check reads the online-check parameters into the device info and reports Online only when every
 * read succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Adjustment.CommonCommunication.Services;
using Adjustment.CommunicationManager;
using Adjustment.ModbusConfigurations.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using DevExpress.XtraPrinting.Native;
using Modbus;
using Modbus.Device;

namespace Adjustment.CommonCommunication.Communications
{
    public class DeviceModbusTcpCommunication : DeviceModbusCommunication
    {
        private readonly System.Net.IPAddress _ipAddress;
        private readonly int _ipPort;
        /// <summary>
        /// Timeouts are in milliseconds. Unlike the serial link, they are constants, and each
        /// operation sets both directions.
        /// </summary>
        private const int ModbusReadTimeout = 1000;
        private const int ModbusWriteTimeout = 1000;

        /// <summary>
        /// The Modbus unit address is always 1 here. The display address is the IP address and port
        /// in parentheses.
        /// </summary>
        public DeviceModbusTcpCommunication(System.Net.IPAddress ipAddress, int ipPort, IReadOnlyDictionary<string, IDeviceService> services)
            : base($"({ipAddress}:{ipPort})", 1, services)
        {
            _ipPort = ipPort;
            _ipAddress = ipAddress;
            ProtocolName = Resources.ModbusTcp;
        }

        public override ICommunicationSettings GetCommunicationSettings()
        {
            // Both the address and the port are given back as strings.
            return new TcpCommunicationSettings { IpAddress = _ipAddress.ToString(), IpPort = _ipPort.ToString() };
        }

        public override async Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
            // Materialized once, since the write helper enumerates the parameters again.
            var paramList = parameters as IList<Parameter> ?? parameters.ToList();

            TcpConnection ipConnection = await CommunicationPool.GetTcpConnection(_ipAddress, _ipPort);
            try
            {
                ModbusIpMaster ipMaster = ModbusIpMaster.CreateIp(ipConnection.Transport);
                ipMaster.Transport.ReadTimeout = ModbusReadTimeout;
                ipMaster.Transport.WriteTimeout = ModbusWriteTimeout;

                return await WriteModbusParameters(ipMaster, ModbusAddress, paramList);
            }
            finally
            {
                // The finally block returns the connection to the pool even when the batch throws.
                CommunicationPool.ReleaseConnection(ipConnection);
            }
        }

        /// <summary>
        /// Failed or null reads are left out of the result rather than raised.
        /// </summary>
        public override async Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
        {
            var paramList = parameters as IList<Parameter> ?? parameters.ToList();

            TcpConnection ipConnection = await CommunicationPool.GetTcpConnection(_ipAddress, _ipPort);
            try
            {
                ModbusIpMaster ipMaster = ModbusIpMaster.CreateIp(ipConnection.Transport);
                ipMaster.Transport.ReadTimeout = ModbusReadTimeout;
                ipMaster.Transport.WriteTimeout = ModbusWriteTimeout;

                return await ReadModbusParametersValues(ipMaster, ModbusAddress, paramList);
            }
            finally
            {
                CommunicationPool.ReleaseConnection(ipConnection);
            }
        }

        /// <summary>
        /// Any exception, whether from getting the connection or from the reads and casts, ends in
        /// Offline, and only the inner one is logged.
        /// </summary>
        public override async Task<DeviceOnlineStatus> CheckIsOnline()
        {
            try
            {
                var ipConnection = await CommunicationPool.GetTcpConnection(_ipAddress, _ipPort);
                try
                {//Создаем мастера
                    var master = ModbusIpMaster.CreateIp(ipConnection.Transport);
                    master.Transport.ReadTimeout = ModbusReadTimeout;
                    master.Transport.WriteTimeout = ModbusWriteTimeout;
                    //Проверяем наличие доступного сервиса проверки устрйоства в сети
                    try
                    {
                        var checkingService = GetService<OnlineCheckService>();
                        // A missing service or an empty parameter list counts as Offline, not as
                        // online with no info.
                        if (null == checkingService || checkingService.OnlineCheckParameters.IsEmpty())
                        {
                            return DeviceOnlineStatus.Offline;
                        }
                        foreach (var parameter in checkingService.OnlineCheckParameters)
                        {
                            // Each read fills Dev, Ver or Id as it succeeds, so a failure partway
                            // through leaves the earlier fields set while the result is Offline.
                            var value = await ((ModbusParameterCommunication)parameter.CommunicationParameters).ReadData(master, ModbusAddress, parameter.Value);
                            SetDevInfoAttr(parameter.Name, value);
                        }

                        return DeviceOnlineStatus.Online;
                    }
                    catch (Exception e)
                    {
                        JalmenexLogging.LogErrorException(typeof(DeviceModbusSerialCommunication), "", "", e, "");
                        return DeviceOnlineStatus.Offline;
                    }

                }
                finally
                {
                    CommunicationPool.ReleaseConnection(ipConnection);
                }
            }
            catch (Exception e)
            {
                var message = e.Message;
                return DeviceOnlineStatus.Offline;
            }
        }
    }
}
