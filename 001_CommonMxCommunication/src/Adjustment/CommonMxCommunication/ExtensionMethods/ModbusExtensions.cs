using System;
using System.Linq;

namespace Adjustment.CommonMxCommunication.ExtensionMethods
{
    /// <summary>
    /// The modbus functions.
    /// </summary>
    public static class ModbusExtensions
    {
        /// <summary>
        /// The modbus byte swapping.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public static byte[] ModbusByteSwapping(this byte[] value)
        {
            // An odd-length array is padded with a zero byte first, so the result may be one byte
            // longer than the input and a new array.
            if (value.Length % 2 != 0)
            {
                var list = value.ToList();
                list.Add(0);
                value = list.ToArray();
            }
            // Swaps each byte pair in place, so an even-length input array is itself modified:
            // {1,2,3,4} becomes {2,1,4,3}.
            for (var i = 0; i < value.Length; i += 2)
            {
                var temp = value[i];
                value[i] = value[i + 1];
                value[i + 1] = temp;
            }
            return value;
        }

        /// <summary>
        /// The to modbus ushorts.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="ushort[]"/>.
        /// </returns>
        public static ushort[] ToModbusUshorts(this byte[] value)
        {
            // Pads odd lengths with a trailing zero so the last register is full.
            if (value.Length % 2 != 0)
                value = value.Concat(new byte[1]).ToArray();
            var result = new ushort[value.Length / 2];
            for (var i = 0; i < result.Length; i++)
            {
                // BitConverter uses machine byte order; on little-endian hosts bytes {0x34,0x12}
                // give 0x1234.
                var u = BitConverter.ToUInt16(value, i * 2);
                result[i] = u;
            }
            return result;
        }


        /// <summary>
        /// The from modbus ushorts.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public static byte[] FromModbusUshorts(this ushort[] value)
        {
            var result = new byte[0];
            for (var i = 0; i < value.Length; i++)
            {
                // Re-concatenates on every step, so the cost grows quadratically with the register
                // count.
                result = result.Concat(BitConverter.GetBytes(value[i])).ToArray();
            }
            return result;
        }

        /// <summary>
        /// The word swap.
        /// </summary>
        /// <param name="registers">
        /// The registers.
        /// </param>
        /// <exception cref="ArgumentException">
        /// </exception>
        private static void WordSwap(ushort[] registers)
        {
            // Zero or one register has nothing to swap and is left as is.
            if (registers.Length == 0 || registers.Length == 1)
            {
                return;
            }

            if (registers.Length % 2 != 0)
            {
                throw new ArgumentException("The number of registers is not a multiple of 2");
            }

            // Swaps adjacent registers in place: {A,B,C,D} becomes {B,A,D,C}.
            for (var i = 0; i < registers.Length; i += 2)
            {
                var temp = registers[i];
                registers[i] = registers[i + 1];
                registers[i + 1] = temp;
            }
        }
    }
}
