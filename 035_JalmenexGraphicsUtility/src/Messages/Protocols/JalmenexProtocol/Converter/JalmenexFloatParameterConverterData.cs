/*
 * Converter data for Jalmenex float parameters. Strings starts empty and is filled only for
 * error-code converters.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol.Converter
{
    using System.Collections.Generic;

    public class JalmenexFloatParameterConverterData : JalmenexParameterConverterData
    {
        public JalmenexFloatParameterConverterData(int size)
            : base(size)
        {
        }

        public Dictionary<int, string> Strings { get; set; } = new Dictionary<int, string>();

        public bool HasTimestamp { get; set; }

        public bool WithErrorCode { get; set; }
    }
}
