/*
 * Converter data for Jalmenex bool parameters, adding the converter's BoolValue to the size.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol.Converter
{
    using OwenioNet.DataConverter.Types;

    public class JalmenexBoolParameterConverterData : JalmenexParameterConverterData
    {
        public JalmenexBoolParameterConverterData(int size)
            : base(size)
        {
        }

        public BoolValue BoolValue { get; set; }
    }
}
