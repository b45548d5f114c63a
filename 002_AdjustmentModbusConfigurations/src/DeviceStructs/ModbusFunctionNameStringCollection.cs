/*
 * Maps the Modbus function codes 1 to 6, 15 and 16 to localized display names. Any other code,
 * including an exception code with the high bit set, has no entry, so the indexer throws
 * KeyNotFoundException for it.
 */
using System.Collections.Generic;
using Adjustment.ModbusConfigurations.Properties;

namespace Adjustment.ModbusConfigurations.DeviceStructs
{
    /// <summary>
    /// Display names of the Modbus functions, by function code.
    /// </summary>
    public static class ModbusFunctionNameStringCollection
    {
        /// <summary>
        /// The dictionary is built once, when the type is first used, so the resource strings are
        /// read in the culture current at that moment.
        /// </summary>
        public static Dictionary<int, string> Strings { get; } = new Dictionary<int, string>
        {
            {1, Resources.ReadCoilsFunction},
            {2, Resources.ReadDiscreteInputsFunction},
            {3, Resources.ReadHoldingRegisterFunction},
            {4, Resources.ReadInputRegistersFunction},
            {5, Resources.WriteSingleCoilFunction},
            {6, Resources.WriteSingleRegisterFunction},
            {15, Resources.WriteMultipleCoilsFunction},
            {16, Resources.WriteMultipleRegistersFunction}
        };
    }
}
