/*
 * Converter data for Jalmenex types that need a storage format in addition to the size.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol.Converter
{
    using OwenioNet.DataConverter.Types;

    public class JalmenexFormattedParameterConverterData : JalmenexParameterConverterData
    {
        public JalmenexFormattedParameterConverterData(FormatStorageType formatStorageType, int size)
            : base(size)
        {
            this.FormatStorageType = formatStorageType;
        }

        public FormatStorageType FormatStorageType { get; set; }
    }
}
