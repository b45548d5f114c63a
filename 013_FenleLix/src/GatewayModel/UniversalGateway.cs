/*
 * Keeps one shared static list of types tied to the gateway model. The static constructor fills it
 * before first use, and AddKnownTypes extends it at run time.
 */
using CommonMxCommunication.DeviceStructs.Gateway;
using Configurer.CommonObjects.GatewayClasses;
using System;
using System.Collections.Generic;

namespace FenleLix.GatewayModel
{
    public class UniversalGateway
    {
        public static List<Type> KnownTypes;

        static UniversalGateway()
        {
            KnownTypes = new List<Type>()
            {
                typeof(UniversalGatewayInfo),
                typeof(UniversalGatewayInterfaces),
                typeof(RoutingTable),
                typeof(RouteSlaveIdDigitValue),
                typeof(RouteSlaveIdLetterValue),
                typeof(RouteProtocolConversion),
                typeof(RoutePort),
                typeof(RouteMask),
                typeof(RouteIpAddress),
                typeof(RouteComment),
                typeof(HexConverter),
                typeof(RoutingTableLongRecord),
                typeof(EthernetProtocolInformation),
                typeof(UARTProtocolInformation),
                typeof(ParameterInformation), typeof(GatewayMode), typeof(GatewayProtocolConversion), typeof(GatewayRoutes)
            };
        }

        /// <summary>
        /// Adds each type that is not yet listed, checking one at a time, so repeats in the input
        /// or in the list are skipped and the order of first appearance is kept; a null sequence
        /// throws when enumerated.
        /// </summary>
        public static void AddKnownTypes(IEnumerable<Type> knownTypes)
        {
            foreach (var type in knownTypes)
            {
                if (!KnownTypes.Contains(type))
                    KnownTypes.Add(type);
            }
        }
    }
}
