/*
 * Four groups of gateway helpers. UniversalGatewayPropertiesManager holds the tree names, which
 * Deserialize may replace from a JSON file. DeviceInformationManager finds gateway settings among
 * the device's parameters, by option markers or by parent catalogue name. AddressesGenerator
 * proposes the next route's addresses, and Helper tests routing records. Catalogue and IP lookups
 * read the current names, so they follow the file only after Deserialize has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using CommonMxCommunication.DeviceStructs.Gateway;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.GatewayClasses;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.InfrastructureLayer.Adapters;
using Newtonsoft.Json;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace FenleLix.GatewayModel
{
    /// <summary>
    /// Names of the gateway's catalogues and parameters in its tree; read from
    /// UniversalGatewayProperties.json beside the program when that file is there.
    /// </summary>
    public static class UniversalGatewayPropertiesManager
    {
        /// <summary>
        /// The file is looked for in the program's base directory, not in the working directory.
        /// </summary>
        public const string FileName = "UniversalGatewayProperties.json";

        /// <summary>
        /// These defaults stay in force when the file is missing or lacks a key.
        /// </summary>
        public static string EthernetCatalogName { get; set; } = "Ethernet";

        public static string UartCatalogName { get; set; } = "RS-485";

        public static string IpAddressParameterName { get; set; } = "IP address";

        public static void Deserialize()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            if (!File.Exists(path))
                return;
            // The file is a flat JSON object keyed by property name: {"UartCatalogName":"RS-232"}
            // changes only the UART catalogue name.
            var names = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
            if (names.TryGetValue(nameof(EthernetCatalogName), out var ethernet)) EthernetCatalogName = ethernet;
            if (names.TryGetValue(nameof(UartCatalogName), out var uart)) UartCatalogName = uart;
            if (names.TryGetValue(nameof(IpAddressParameterName), out var ip)) IpAddressParameterName = ip;
        }
    }

    /// <summary>
    /// Reads the gateway's settings from the device's parameters: the mode and route parameters
    /// carry the gateway options, the protocol settings are the catalogues named in
    /// UniversalGatewayPropertiesManager.
    /// </summary>
    public static class DeviceInformationManager
    {
        public static IReadOnlyList<Enum> GetAvailableModes(Device device)
        {
            // The mode parameter is the first one carrying UniversalGatewayModeOption; with no
            // such parameter, or a non-enum value, the list is empty.
            return (GetModeParameter(device)?.Value as EnumValue)?.ElementPossibleValues ?? new List<Enum>();
        }

        public static Enum GetGatewayMode(Device device)
        {
            // The same lookup gives the selected value, or default(Enum) when there is none.
            return (GetModeParameter(device)?.Value as EnumValue)?.SelectedValue ?? default(Enum);
        }

        public static int GetRoutesCount(Device device)
        {
            // The count comes from the first UniversalGatewayRoutesCountOption among all options
            // of all parameters; 0 when none is found.
            return device.AllDeviceParameters.SelectMany(parameter => parameter.Options).OfType<UniversalGatewayRoutesCountOption>()
                .FirstOrDefault()?.RoutesCount ?? 0;
        }

        public static IList<string> GetGatewayRoutes(Device device)
        {
            // Each parameter marked with a route option gives one text in parameter order; a null
            // value becomes an empty string through Convert.ToString.
            return device.AllDeviceParameters.Where(parameter => parameter.Options.OfType<UniversalGatewayRouteOption>().Any())
                .Select(parameter => Convert.ToString(parameter.Value)).ToList();
        }

        public static IEnumerable<ParameterInformation> GetEthernetProtocolInformation(Device device)
        {
            return GetCatalogInformation(device, UniversalGatewayPropertiesManager.EthernetCatalogName);
        }

        public static IEnumerable<ParameterInformation> GetUartProtocolInformation(Device device)
        {
            return GetCatalogInformation(device, UniversalGatewayPropertiesManager.UartCatalogName);
        }

        public static string GetCurrentIpAddress(Device device)
        {
            // The IP is the Ethernet catalogue entry whose name equals the configured name
            // exactly; null when none matches.
            return GetEthernetProtocolInformation(device)
                .FirstOrDefault(info => info.Name == UniversalGatewayPropertiesManager.IpAddressParameterName)?.Value;
        }

        private static Parameter GetModeParameter(Device device)
        {
            // Only the first marked parameter counts if several carry the option.
            return device.AllDeviceParameters.FirstOrDefault(parameter => parameter.Options.OfType<UniversalGatewayModeOption>().Any());
        }

        private static IEnumerable<ParameterInformation> GetCatalogInformation(Device device, string catalogName)
        {
            // Only direct children of a parent with that exact name are taken, as name and display
            // text; ToList fixes the result at the time of the call.
            return device.AllDeviceParameters.Where(parameter => parameter.Parent?.Name == catalogName)
                .Select(parameter => new ParameterInformation { Name = parameter.Name, Value = DesiredViewParameterValue.ParameterValueToString(parameter) })
                .ToList();
        }
    }

    /// <summary>
    /// Values of a new route that follow the last one: the next slave id and the next IP address.
    /// </summary>
    public static class AddressesGenerator
    {
        public static string GetNextSlaveAddressIn(UARTMasterRoute route)
        {
            // The stored address is hexadecimal text; a missing one counts as 0, giving "1". "F6"
            // (246) gives "F7", and "F7" stays "F7", since the result is capped at 247.
            var last = Convert.ToUInt32(route.SlaveAddressIn?.Value ?? "0", 16);
            return Math.Min(last + 1, 247).ToString("X");
        }

        public static string GetNextIpAddress(UARTMasterRoute route)
        {
            if (!IPAddress.TryParse(route.IpAddress?.Value ?? string.Empty, out var address))
                return "0.0.0.0";
            var bytes = address.GetAddressBytes();
            for (var i = bytes.Length - 1; i >= 0 && ++bytes[i] == 0; i--)
            {
            }
            return new IPAddress(bytes).ToString();
        }
    }

    public static class Helper
    {
        /// <summary>
        /// A routing record the gateway holds as free: no text, or only blanks and zero bytes.
        /// </summary>
        public static bool IsEmpty(string record)
        {
            // Zero bytes are trimmed only at the ends before the blank test: "\0 \0" counts as
            // empty, and so does null.
            return string.IsNullOrWhiteSpace(record?.Trim('\0'));
        }
    }
}
