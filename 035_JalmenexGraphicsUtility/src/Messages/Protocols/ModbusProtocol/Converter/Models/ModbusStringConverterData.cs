/*
 * Converter data for string parameters, adding the table number from the string converter, or 0
 * when there is none.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models
{
    public class ModbusStringConverterData : ModbusConverterDataBase
    {
        public int Table { get; }

        public ModbusStringConverterData(string valType, int dataLength, int table)
            : base(valType, dataLength)
        {
            Table = table;
        }
    }
}
