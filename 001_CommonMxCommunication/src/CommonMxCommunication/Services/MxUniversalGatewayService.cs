using System;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Adjustment.CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// The universal gateway of an Mx device with a gateway container (0xA0xx): the mode is the
    /// register of its mode parameter (an enumeration), and routing table record i the string register block of its
    /// i-th route parameter (cp1251, two characters a register, low byte first, zero padded), as
    /// the device's program places them.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MxUniversalGatewayService : IUniversalGatewayService, ICommunicationRequiredService
    {
        public MxUniversalGatewayService(MxDeviceCommunication communication)
        {
            Communication = communication;
        }

        public string Name => nameof(MxUniversalGatewayService);

        [DataMember]
        public MxDeviceCommunication Communication { get; set; }

        /// <summary>
        /// The interface masks of the gateway's routes, as its sniffer names them: Ethernet master
        /// 2, RS-485 64.
        /// </summary>
        public int EthernetMasterMask => 2;

        public int UartMasterMask => 64;

        /// <summary>
        /// The mode is the position of the master mode among the mode parameter's values (0
        /// Ethernet master, 1 RS-485); the register takes that value's device number.
        /// </summary>
        public Task SetMasterConfiguration(ushort mode)
        {
            var modes = (EnumValue) Parameters<UniversalGatewayModeOption>().First().Value;
            return WithMaster(async master => await master.WriteSingleRegisterAsync(Communication.ModbusAddress,
                Register<UniversalGatewayModeOption>(0), (ushort) modes.ElementPossibleValues[mode].Value));
        }

        public Task WriteRoutingTableRecord(string record, int recordIndex)
        {
            var (register, words) = Record(recordIndex);
            var size = words * 2;
            var bytes = Encoding.GetEncoding(1251).GetBytes(record ?? "");
            if (bytes.Length > size)
                throw new ArgumentException(record, nameof(record));
            return WithMaster(async master => await master.WriteMultipleRegistersAsync(Communication.ModbusAddress, register,
                bytes.Concat(new byte[size - bytes.Length]).ToArray().ToModbusUshorts()));
        }

        public Task<string> ReadRoutingTableRecord(int recordIndex)
        {
            var (register, words) = Record(recordIndex);
            return WithMaster(master => DeviceModbusConnection.GetStringFromRegister(master, Communication.ModbusAddress, register, words));
        }

        private (ushort, ushort) Record(int index) =>
            (Register<UniversalGatewayRouteOption>(index), ParameterCommunicationOf<UniversalGatewayRouteOption>(index).WordsLength);

        private ushort Register<T>(int index) => (ushort) ParameterCommunicationOf<T>(index).ModbusRegistry;

        private ParameterCommunication ParameterCommunicationOf<T>(int index) =>
            (ParameterCommunication) Parameters<T>().ElementAt(index).CommunicationParameters;

        private System.Collections.Generic.IEnumerable<Parameter> Parameters<T>() =>
            Communication.CurrentDevice.AllDeviceParameters.Where(parameter => parameter.Options.Any(option => option is T));

        private async Task<T> WithMaster<T>(Func<Modbus.Device.ModbusMaster, Task<T>> action)
        {
            try
            {
                var master = await Communication.GetModbusMaster();
                try
                {
                    return await action(master);
                }
                finally
                {
                    Communication.ReleaseModbusMaster();
                }
            }
            catch (Exception e) when (e is SocketException || e is System.IO.IOException || e is InvalidOperationException)
            {
                throw new DeviceOfflineException(Communication.Address, e);
            }
        }

        private Task WithMaster(Func<Modbus.Device.ModbusMaster, Task> action) =>
            WithMaster<bool>(async master =>
            {
                await action(master);
                return true;
            });
    }
}
