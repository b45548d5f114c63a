/*
 * Jalmenex parameter data sent with an add-parameter message: channel, hash, optional index, data
 * length, Jalmenex type and converter details.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol
{
    using System;
    using AddParameterMesage.Models;
    using Configurer.CommonObjects.ConfigurationClasses;
    using Converter;

    /// <summary>
    /// Jalmenex parameter data. Index may be null, and DataLength repeats the converter's length.
    /// </summary>
    public class JalmenexParameterMessage : ParameterMessage
    {
        public JalmenexParameterMessage(Guid id, string name, string fullName, ElementType elementType, object defaultValue)
            : base(id, name, fullName, elementType, defaultValue)
        {
        }

        public string Hash { get; set; }

        public int ChanelIndex { get; set; }

        public ushort? Index { get; set; }

        /// <summary>
        /// Holds the base class or one of its subclasses, chosen by the converter's runtime type.
        /// </summary>
        public JalmenexParameterConverterData JalmenexConverterData { get; set; }

        public JalmenexType JalmenexType { get; set; }

        public int DataLength { get; set; }
    }
}
