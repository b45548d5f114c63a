/*
 * Byte and register helpers for moving a value into and out of 16-bit Modbus registers. They swap
 * bytes within pairs, pack bytes into registers and back, and swap adjacent registers. Packing and
 * unpacking use BitConverter, so they follow host byte order.
 */
using System;
using System.Linq;

namespace Adjustment.ModbusConfigurations.Extensions
{
    public static class ModbusExtensions
    {
        public static byte[] ModbusByteSwapping(this byte[] value)
        {

            // Odd input gets a zero byte appended in a new array, while even input is swapped in
            // place and changes the caller's array; {1,2,3} becomes {2,1,0,3}.
            if (value.Length % 2 != 0)
            {
               var x= value.ToList();
                x.Add(0);
                value = x.ToArray();
            }

            for (int i = 0; i < value.Length; i += 2)
            {
                Byte temp = value[i];
                value[i] = value[i + 1];
                value[i + 1] = temp;
            }

            return value;
        }

    

        public static ushort[] ToModbusUshorts(this byte[] value)
        {
            if (value.Length % 2 != 0)
            {
                value = value.Concat(new byte[1]).ToArray();
            }

            var registers = new ushort[value.Length / 2];
            for (int i = 0; i < registers.Length; ++i)
            {
                var tempValue = BitConverter.ToUInt16(value, (i * 2));
                registers[i] = tempValue;
            }

           return  registers;
        }

        public static byte[] FromModbusUshorts(this ushort[] value)
        {
            var ms = new byte[0];
            for (int i = 0; i < value.Length; ++i)
            {
                ms = ms.Concat(BitConverter.GetBytes(value[i])).ToArray();
            }
            return ms;
        }
   

        public static void WordSwap(ushort[] registers)
        {
            // Zero or one register is left as is and any other odd count throws; {A,B,C,D} becomes
            // {B,A,D,C} in place.
            if (registers.Length == 0 || registers.Length == 1)
            {
                return;
            }
            if (registers.Length % 2 != 0)
            {
                throw new ArgumentException("The number of registers is not a multiple of 2");
            }

            for (int i = 0; i < registers.Length; i += 2)
            {
                ushort temp = registers[i];
                registers[i] = registers[i + 1];
                registers[i + 1] = temp;
            }
        }
    }
}
