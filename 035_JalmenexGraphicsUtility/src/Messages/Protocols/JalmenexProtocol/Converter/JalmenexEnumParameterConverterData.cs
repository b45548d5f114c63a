/*
 * Converter data for Jalmenex enum parameters, holding the value-to-title map built from the
 * parameter's possible values.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol.Converter
{
    using System.Collections.Generic;

    public class JalmenexEnumParameterConverterData : JalmenexParameterConverterData
    {
        public JalmenexEnumParameterConverterData(int size, Dictionary<long, string> possibleVals)
            : base(size)
        {
            this.PossibleValues = possibleVals;
        }

        public Dictionary<long, string> PossibleValues { get; }
    }
}
