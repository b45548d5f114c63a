/*
 * Builds the transport object for a device from the protocol name, either serial Modbus RTU or
 * Modbus TCP, and hands it the service dictionary that was already built. The settings object must
 * be the concrete type that matches the protocol, because it is cast without a check. Its text
 * fields are parsed here, so bad settings fail before any transport exists.
 */
namespace Adjustment.CommonCommunication.Factories
{
    using System;
    using System.Collections.Generic;

    using Adjustment.CommonCommunication.Communications;

    using Configurer.CommonObjects.CommunicationClasses;

    // Фабрика по созданию  методов коммуникации для полявления новых сервисов
    internal static class DeviceCommunicationFactory
    {
        #region Methods

        internal static IDeviceCommunication CreateCommunication(
            string configurationProtocol,
            IReadOnlyDictionary<string, IDeviceService> services,
            ICommunicationSettings settings,
            string version = "")
        {
            // Protocol names must match exactly, case included. "Jalmenex" throws
            // NotImplementedException and any other name throws ArgumentException.
            switch (configurationProtocol)
            {
                case "Modbus RTU":
                    // An InvalidCastException here means the settings object is not the serial
                    // kind. The address string must parse as a decimal byte, 0 to 255, or Parse
                    // throws.
                    var serial = (SerialCommunicationSettings)settings;
                    return new DeviceModbusSerialCommunication(
                        byte.Parse(serial.Address),
                        serial.BaudRate,
                        serial.Parity,
                        serial.DataBits,
                        serial.StopBits,
                        serial.Port,
                        services);

                case "Modbus TCP":
                    // The IP address and the port arrive as strings and are parsed here, so
                    // malformed text throws a FormatException.
                    var tcp = (TcpCommunicationSettings)settings;
                    return new DeviceModbusTcpCommunication(
                        System.Net.IPAddress.Parse(tcp.IpAddress),
                        int.Parse(tcp.IpPort),
                        services);

                case "Jalmenex":
                    throw new NotImplementedException();

                default:
                    throw new ArgumentException("configurationProtocol");
            }
        }

        #endregion
    }
}
