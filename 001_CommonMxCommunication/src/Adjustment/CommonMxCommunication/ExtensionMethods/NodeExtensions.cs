using System;
using System.Linq;
using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;

namespace Adjustment.CommonMxCommunication.ExtensionMethods
{
    /// <summary>
    /// The node extensions.
    /// </summary>
    public static class NodeExtensions
    {
        /// <summary>
        /// The get register address.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <returns>
        /// The <see cref="ushort"/>.
        /// </returns>
        public static ushort GetRegisterAddress(this Node node)
        {
            // Looks for the modificator whose header is 3, taken as the one holding the Modbus
            // register address.
            var modificator = node.Modificators.FirstOrDefault(mod => mod.Header == 3);
            // A missing modificator yields the default value with a null Value, so 0 is returned
            // in that case.
            if (modificator.Value == null) return 0;
            var converter = new UnsignedModbusConverter(modificator.Size);
            // Convert.ToUInt16 throws OverflowException if the decoded value exceeds 65535.
            return Convert.ToUInt16(converter.Convert(modificator.Value));
        }
    }
}
