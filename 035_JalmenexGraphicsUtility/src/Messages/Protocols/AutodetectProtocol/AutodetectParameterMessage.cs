/*
 * Parameter message for the autodetect protocol. Its resolver fills in the register, the length in
 * words and converter data describing the value's type.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;
using System;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol
{
    public class AutodetectParameterMessage : ParameterMessage
    {
        /// <summary>
        /// Nullable, and copied as-is from the parameter's communication settings.
        /// </summary>
        public ushort? ModbusRegistry { get; set; }

        public ushort WordsLength { get; set; }

        public AutodetectConverterDataBase AutodetectConverterData { get; set; }

        public AutodetectParameterMessage(Guid id, string name, string fullName, ElementType elementType, object defaultValue) 
            : base(id, name, fullName, elementType, defaultValue)
        {
        }
    }
}
