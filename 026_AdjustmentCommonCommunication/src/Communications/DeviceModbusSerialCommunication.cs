/*
 * Runs Modbus RTU over a serial port. For each write, read or online check it borrows the pooled
 * connection for its port settings, builds an RTU master on that connection's transport, runs the
 * shared base helper and releases the connection in a finally block. The connection is released
 * only after the awaited work completes, so a whole batch runs on one borrowed port. The online
 * check reads the online-check service's parameters to fill the device info and reports Online
 * only when all of them are read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Adjustment.CommonCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using DevExpress.XtraPrinting.Native;
using Modbus.Device;
using Adjustment.CommunicationManager;
using Adjustment.ModbusConfigurations.Communications;

namespace Adjustment.CommonCommunication.Communications
{
    public class DeviceModbusSerialCommunication : DeviceModbusCommunication
    {
        private readonly int _baudRate;
        private readonly Parity _parity;
        private readonly int _dataBits;
        private readonly StopBits _stopBits;
        private readonly string _serialPort;
        /// <summary>
        /// The read and write timeout in milliseconds, 150 unless the maker hands over another (011
        /// the saved Modbus timeout). Only the direction used by each operation is set on the shared
        /// transport.
        /// </summary>
        public int ReadWriteTimeout { get; set; } = 150;

        /// <summary>
        /// The display address is the slave address followed by the port in parentheses; for
        /// example, address 5 on COM3 gives "5 (COM3)".
        /// </summary>
        public DeviceModbusSerialCommunication(byte address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort, IReadOnlyDictionary<string, IDeviceService> services)
            : base($"{address} ({serialPort})", address, services)
        {
            _baudRate = baudRate;
            _parity = parity;
            _dataBits = dataBits;
            _stopBits = stopBits;
            _serialPort = serialPort;
            ProtocolName = Resources.ModbusRtu;
        }

        /// <summary>A device of a configuration file, with the version and images it was shown with.</summary>
        public DeviceModbusSerialCommunication(byte address, string version, Bitmap onlineImage, Bitmap offlineImage, string additionalInfo,
            int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort, IReadOnlyDictionary<string, IDeviceService> services)
            : this(address, baudRate, parity, dataBits, stopBits, serialPort, services)
        {
            // Only this constructor sets Ver up front. Otherwise it stays null until an online
            // check reads it.
            Ver = version;
            OnlineImage = onlineImage;
            OfflineImage = offlineImage;
            AdditionalInfo = additionalInfo;
        }

        /// <summary>The same device on other serial settings.</summary>
        public DeviceModbusSerialCommunication(DeviceModbusSerialCommunication old, SerialCommunicationSettings settings)
            : this(byte.Parse(settings.Address), old.Version, old.OnlineImage, old.OfflineImage, old.AdditionalInfo, settings.BaudRate,
                settings.Parity, settings.DataBits, settings.StopBits, settings.Port, old.AvailableServices)
        {
            // The timeout is the one piece of state the chained constructors do not carry over.
            // byte.Parse in the chain throws when the new address is not a decimal number from 0
            // to 255.
            ReadWriteTimeout = old.ReadWriteTimeout;
        }

        /// <summary>
        /// The address is written as a decimal string, the form the copying constructor parses
        /// back.
        /// </summary>
        public override ICommunicationSettings GetCommunicationSettings()
        {
            return new SerialCommunicationSettings
            {
                Address = ModbusAddress.ToString(),
                BaudRate = _baudRate,
                DataBits = _dataBits,
                Parity = _parity,
                StopBits = _stopBits,
                Port = _serialPort
            };
        }

        public override async Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
            // Materializes the sequence once, because the write helper enumerates it again in its
            // Except calls.
            var paramList = parameters as IList<Parameter> ?? parameters.ToList();

            //Получаем COM-порт для работы в одном потоке
            SerialConnection comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
            try
            {
                ModbusSerialMaster rtuMaster = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                rtuMaster.Transport.WriteTimeout = ReadWriteTimeout;

                return await WriteModbusParameters(rtuMaster, ModbusAddress, paramList);
            }
            finally
            {
                // Releasing in finally returns the port to the pool even when the batch throws,
                // for example on a parameter that is not a Modbus one.
                CommunicationPool.ReleaseConnection(comCommunication);
            }
        }

        /// <summary>
        /// Sets only the read timeout before the read helper runs. Parameters that fail are simply
        /// absent from the returned dictionary.
        /// </summary>
        public override async Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
        {
            var paramList = parameters as IList<Parameter> ?? parameters.ToList();

            //Получаем COM-порт для работы в одном потоке
            SerialConnection comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
            try
            {
                ModbusSerialMaster rtuMaster = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                rtuMaster.Transport.ReadTimeout = ReadWriteTimeout;

                return await ReadModbusParametersValues(rtuMaster, ModbusAddress, paramList);
            }
            finally
            {
                CommunicationPool.ReleaseConnection(comCommunication);
            }
        }

        /// <summary>
        /// Gives Offline when the service is missing, has no parameters, or any read or cast fails.
        /// A failed read is logged, while a failure to get the port returns Offline without
        /// logging.
        /// </summary>
        public override async Task<DeviceOnlineStatus> CheckIsOnline()
        {
            try
            {
                //Получаем COM-порт для работы в одном потоке
                var comCommunication = CommunicationPool.GetSerialPortConnection(_serialPort, _baudRate, _parity, _dataBits, _stopBits);
                try
                {
                    //Создаем мастера
                    var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
                    master.Transport.ReadTimeout = ReadWriteTimeout;
                    //Проверяем наличие доступного сервиса проверки устрйоства в сети
                    try
                    {
                        // Looked up under the key OnlineCheckService, the type's simple name.
                        var checkingService = GetService<OnlineCheckService>();
                        if (null == checkingService || checkingService.OnlineCheckParameters.IsEmpty())
                        {
                            return DeviceOnlineStatus.Offline;
                        }
                        foreach (var parameter in checkingService.OnlineCheckParameters)
                        {
                            var value = await ((ModbusParameterCommunication)parameter.CommunicationParameters).ReadData(master, ModbusAddress, parameter.Value);
                            // SetDevInfoAttr casts the value to string, so a non-string value
                            // throws and ends in Offline. Fields are set as each read succeeds, so
                            // a later failure leaves the earlier ones updated.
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
                    CommunicationPool.ReleaseConnection(comCommunication);
                }
            }
            catch (Exception)
            {
                return DeviceOnlineStatus.Offline;
            }
        }
    }
}
