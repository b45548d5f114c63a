/*
 * Converter data for Jalmenex time parameters, adding a clock template to the format and size.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol.Converter
{
    using OwenioNet.DataConverter.Types;

    public class JalmenexTimeParameterConverterData : JalmenexFormattedParameterConverterData
    {
        public JalmenexTimeParameterConverterData(FormatStorageType formatStorageType, int size)
            : base(formatStorageType, size)
        {
        }

        public byte ClockTemplate { get; set; }
    }
}
