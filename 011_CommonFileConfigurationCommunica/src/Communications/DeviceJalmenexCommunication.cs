/*
 * Talks to a device over the Jalmenex serial protocol. Every parameter read or write goes to that
 * parameter's JalmenexParameterCommunication together with the one loader this device keeps. The
 * loader also carries the serial settings, which are cast to the Jalmenex settings type for the
 * port, line parameters and address length. The base class's online and conflict checks and its
 * read cycle apply unchanged.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications.Loaders;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using OwenioNet.Types;

namespace CommonFileConfigurationCommunication.Communications
{
    /// <summary>
    /// A device of a configuration file that speaks the Jalmenex serial protocol: every parameter
    /// goes through its JalmenexParameterCommunication and the loader the services share.
    /// </summary>
    [DataContract(IsReference = true)]
    public class DeviceJalmenexCommunication : DeviceFileCommunication
    {
        /// <summary>
        /// Serialized with the device, which is why JalmenexMasterLoader is among the known types.
        /// </summary>
        [DataMember]
        private readonly JalmenexMasterLoader _loader;

        public DeviceJalmenexCommunication(string protocolName, JalmenexMasterLoader loader, IReadOnlyDictionary<string, IDeviceService> services)
            : base(protocolName, $"{loader.CommunicationSettings.Address} ({Settings(loader).SerialPort})", services)
        {
            _loader = loader;
        }

        /// <summary>
        /// Throws InvalidCastException when the loader holds settings of another type, already
        /// while the constructor builds the address.
        /// </summary>
        private static JalmenexSerialPortDeviceCommunicationSettings Settings(JalmenexMasterLoader loader) =>
            (JalmenexSerialPortDeviceCommunicationSettings) loader.CommunicationSettings;

        /// <summary>
        /// int.Parse throws when the address text is not a number.
        /// </summary>
        public int GetAddress() => int.Parse(_loader.CommunicationSettings.Address);

        public AddressLengthType GetAddressLengthType() => Settings(_loader).AddressLengthType;

        public override ICommunicationSettings GetCommunicationSettings()
        {
            var settings = Settings(_loader);
            // The address length enum is stored as its int value.
            return new JalmenexCommunicationSettings
            {
                Title = ProtocolName, Address = settings.Address, BaudRate = settings.BaudRate, DataBits = settings.DataBits,
                Parity = settings.Parity, StopBits = settings.StopBits, Port = settings.SerialPort,
                AddressLengthType = (int) settings.AddressLengthType
            };
        }

        /// <summary>
        /// Throws InvalidCastException for a parameter whose communication parameters are not
        /// Jalmenex ones.
        /// </summary>
        protected override Task<object> ReadParameter(Parameter parameter) =>
            ((JalmenexParameterCommunication) parameter.CommunicationParameters).ReadData(_loader, parameter);

        protected override Task WriteParameter(Parameter parameter) =>
            ((JalmenexParameterCommunication) parameter.CommunicationParameters).WriteData(_loader, parameter);
    }
}
