namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models
{
    /// <summary>
    /// Информация о типе и длине переменной
    /// </summary>
    public class ModbusConverterDataBase
    {
        /// <summary>
        /// Информация о типе и длине переменной
        /// </summary>
        public ModbusConverterDataBase(string valType, int dataLength)
        {
            // ValueType is empty and DataLength is 0 when the resolver found no matching
            // converter.
            ValueType = valType;
            DataLength = dataLength;
        }

        public string ValueType { get; }
        public int DataLength { get; }
    }
}
