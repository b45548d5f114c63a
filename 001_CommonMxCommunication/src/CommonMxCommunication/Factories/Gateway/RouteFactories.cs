/*
 * Converts routing table records between the gateway's stored text and typed route items. The text
 * overload splits a record into fields and passes each one to the factory for its kind. The
 * interface and slave id factories choose the item class from the content of the string. The other
 * overload assembles a record from items the caller has already built.
 */
using System;
using System.Net;
using CommonMxCommunication.DeviceStructs.Gateway;
using Configurer.CommonObjects.GatewayClasses;
using Configurer.CommonObjects.Services;

namespace CommonMxCommunication.Factories.Gateway
{
    /// <summary>
    /// Builds routing records, from their fields or from the text the gateway stores.
    /// </summary>
    public static class RoutingTableRecordFactory
    {
        public static IRoutingTableRecord Create(string record, int index)
        {
            var fields = record.Split(RoutingTableLongRecord.Separator);
            // A record with fewer than seven fields is refused with a FormatException that quotes
            // the record. An eighth field, when present, becomes the comment, and any fields after
            // it are ignored.
            if (fields.Length < 7)
                throw new FormatException("Routing record has " + fields.Length + " fields: " + record);
            // Fields are read in this order: incoming interface, port and slave id, then outgoing
            // interface, port and slave id, then the protocol conversion as an integer. If the
            // protocol field is not a number, int.Parse throws a FormatException. Position keeps
            // the index the caller passed.
            return new RoutingTableLongRecord
            {
                InterfaceIn = RouteInterfaceFactory.Create(fields[0]),
                PortIn = new RoutePort(fields[1]),
                SlaveIdIn = RouteSlaveIdFactory.Create(fields[2]),
                InterfaceOut = RouteInterfaceFactory.Create(fields[3]),
                PortOut = RoutePortFactory.Create(fields[4]),
                SlaveIdOut = RouteSlaveIdFactory.Create(fields[5]),
                Protocol = (RouteProtocolConversion)int.Parse(fields[6]),
                Comment = new RouteComment(fields.Length > 7 ? fields[7] : string.Empty),
                Position = index
            };
        }

        public static IRoutingTableRecord Create(Type routeType, IRouteInterface interfaceIn, RoutePort portIn, IRouteItem slaveIdIn,
            IRouteInterface interfaceOut, IRouteItem portOut, IRouteItem slaveIdOut, RouteProtocolConversion protocol,
            RouteComment comment, int position, bool isDuplicateError)
        {
            return new RoutingTableLongRecord
            {
                InterfaceIn = interfaceIn, PortIn = portIn, SlaveIdIn = slaveIdIn, InterfaceOut = interfaceOut, PortOut = portOut,
                SlaveIdOut = slaveIdOut, Protocol = protocol, Comment = comment, Position = position, IsDuplicateError = isDuplicateError
            };
        }
    }

    /// <summary>
    /// Interface index of the incoming side of a route: the gateway's mask of the master mode.
    /// </summary>
    public static class RouteInterfaceInFactory
    {
        public static object Create(IUniversalGatewayService service, string deviceShortName, Type routeType)
        {
            // An EthernetMasterRoute gets the gateway's Ethernet master mask, and every other
            // route type gets the UART master mask.
            return routeType == typeof(EthernetMasterRoute) ? service.EthernetMasterMask : service.UartMasterMask;
        }
    }

    /// <summary>
    /// An IPv4 address gives an Ethernet interface, anything else an interface mask.
    /// </summary>
    public static class RouteInterfaceFactory
    {
        public static IRouteInterface Create(string value)
        {
            if (value != null && value.Contains(".") && IPAddress.TryParse(value, out _))
                return new RouteIpAddress(value);
            return new RouteMask(value);
        }
    }

    public static class RoutePortFactory
    {
        public static IRouteItem Create(string value)
        {
            return new RoutePort(value);
        }
    }

    /// <summary>
    /// A letter gives a letter id (G, S), digits a slave id.
    /// </summary>
    public static class RouteSlaveIdFactory
    {
        public static IRouteItem Create(string value)
        {
            // A single letter that is not a hex digit, such as G or S, becomes a letter id. A to F
            // are hex digits, so they fall through to a digit id, as do longer strings and null.
            if (value?.Length == 1 && char.IsLetter(value[0]) && !Uri.IsHexDigit(value[0]))
                return new RouteSlaveIdLetterValue(value);
            return new RouteSlaveIdDigitValue(value);
        }
    }
}
