using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Adjustment.CommonCommunication.Communications;
using Adjustment.ModbusConfigurations.Communications;
using Adjustment.ModbusConfigurations.Converters;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.ProjectClasses;
using ModbusDevice;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

// The connection pool and the messenger are static.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TreeWatch.Tests
{
    /// <summary>
    /// What the configurer and a Modbus protocol plug-in hand to the tree and watch plug-ins: devices
    /// of 017's model whose parameters are read and written by 002's Modbus communications through
    /// 026's Modbus TCP device communication, against the Modbus device stand-in on 127.0.0.1.
    /// </summary>
    internal static class Host
    {
        private static int _nextPort = 15400;

        /// <summary>
        /// Device "TRM": Settings (Setpoint holding 10, 0..500, with attribute "Unit"; Mode holding 11)
        /// and Settings.Network (Address holding 12; Extra holding 13 when withExtra).
        /// </summary>
        public static Device NewDevice(ModbusDeviceStandIn standIn, int port, bool withExtra = true)
        {
            var root = new ParameterCatalogue("Settings", "Settings", new[] { 0 }, new List<ParameterCatalogue>(), new List<Parameter>(), null, new IOption[0], AccessRights.ReadWrite);
            var network = new ParameterCatalogue("Network", "Network", new[] { 0 }, new List<ParameterCatalogue>(), new List<Parameter>(), root, new IOption[0], AccessRights.ReadWrite);
            root.SubCatalogues.Add(network);
            root.Parameters.Add(Holding("Setpoint", 10, root, new NumericValidator<ulong>(0, 500), new Attribute("Unit", "C", AccessRights.Read, ElementType.String)));
            root.Parameters.Add(Holding("Mode", 11, root, null));
            network.Parameters.Add(Holding("Address", 12, network, null));
            if (withExtra)
            {
                network.Parameters.Add(Holding("Extra", 13, network, null));
            }
            return new Device(root, new DeviceModbusTcpCommunication(IPAddress.Loopback, port, new Dictionary<string, IDeviceService>()), "TRM");
        }

        private static Parameter Holding(string name, ushort address, ParameterCatalogue parent, IValidator validator, params Attribute[] attributes) =>
            new Parameter(name, name, new[] { 0 }, AccessRights.ReadWrite, ElementType.Unsigned, attributes, new IOption[0],
                new ModbusHoldingRegistryCommunication(name, address, address, 1, new UnsignedModbusConverter(2), false), 0UL, parent, validator);

        /// <summary>
        /// A device stand-in holding the given holding registers, answering on the next free test port.
        /// </summary>
        public static (ModbusDeviceStandIn standIn, int port) StartStandIn(params (ushort address, ushort value)[] holding)
        {
            var file = Path.Combine(Path.GetTempPath(), "treewatch-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, holding.Select(h => $"holding {h.address} {h.value}"));
            var standIn = new ModbusDeviceStandIn(file);
            var port = standIn.StartTcp(Interlocked.Increment(ref _nextPort));
            return (standIn, port);
        }
    }
}
