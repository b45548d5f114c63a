/*
 * Converter data for enum parameters. On top of the value type and length, it adds a map from each
 * possible raw value to its title.
 */
using System.Collections.Generic;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models
{
    /// <summary>
    /// Информация о типе и длине переменной
    /// </summary>
    public class ModbusEnumConverterData : ModbusConverterDataBase
    {
        /// <summary>
        /// Keyed by each possible value's number.
        /// </summary>
        public Dictionary<long, string> PossibleValues { get; }

        public ModbusEnumConverterData(string valType, int dataLength, Dictionary<long, string> possibleValues)
            : base(valType, dataLength)
        {
            PossibleValues = possibleValues;
        }
    }
}
