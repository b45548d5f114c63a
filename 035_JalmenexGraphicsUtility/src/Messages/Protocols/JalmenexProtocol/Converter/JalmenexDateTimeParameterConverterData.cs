/*
 * Converter data for Jalmenex date-time parameters; it adds a clock template and a
 * human-readable-date flag to the format and size.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol.Converter
{
    using OwenioNet.DataConverter.Types;

    public class JalmenexDateTimeParameterConverterData : JalmenexFormattedParameterConverterData
    {
        public JalmenexDateTimeParameterConverterData(FormatStorageType formatStorageType, int size)
            : base(formatStorageType, size)
        {
        }

        public byte ClockTemplate { get; set; }

        public bool IsHumanReadableDate { get; set; }
    }
}
