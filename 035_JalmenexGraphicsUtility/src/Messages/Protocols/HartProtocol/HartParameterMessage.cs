/*
 * Parameter message for the HART protocol. It carries the HART parameter to read and the read
 * command that HartParameterMessageResolver parses from the configured read function name.
 */
using System;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.HartProtocol
{
    public class HartParameterMessage : ParameterMessage
    {
        public HartParameterMessage(Guid id, string name, string fullName, ElementType elementType, object defaultValue)
            : base(id, name, fullName, elementType, defaultValue)
        {
            
        }

        public HartParameter ReadParameter { get; set; }
        public HartReadCommand HartReadCommand { get; set; }
    }
}
