/*
 * Maps a parameter onto consecutive holding registers. Writing runs the converter's ConvertBack
 * and swaps the bytes inside each pair when IsLittleEndian is set. It packs the pairs into
 * registers and swaps adjacent registers when IsLittleEndianWords is false. The registers then go
 * out in one request or one register at a time. Reading applies the same steps in reverse order,
 * so a written value reads back unchanged.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Adjustment.ModbusConfigurations.Extensions;
using Modbus.Device;

namespace Adjustment.ModbusConfigurations.Communications {
   [DataContract]
   public class ModbusHoldingRegistryCommunication : ModbusParameterCommunication {
      [DataMember]
      private readonly bool _canWriteMultiple;

      public ModbusHoldingRegistryCommunication(
         string name,
         object id,
         ushort? modbusAddress,
         uint dataLength, 
         Converters.IModbusValueConverter converter,
         bool canWriteMultiple,
         bool isLittleEndian=false, 
         bool isLittlEndianWords=true) 
         : base(name, id, modbusAddress, dataLength, converter, isLittleEndian, isLittlEndianWords) {
         _canWriteMultiple = canWriteMultiple;
      }

      public override string ReadFunctionName => Properties.Resources.ReadHoldingRegisterFunction;

      public override string WriteFunctionName => _canWriteMultiple
         ? Properties.Resources.WriteMultipleRegistersFunction
         : Properties.Resources.WriteSingleRegisterFunction;

      public override async Task WriteData(ModbusMaster master, byte slaveAddress, object value) {
         if (value == null || ModbusAddress == null) {
            return;
         }

         var convertedNum = Converter.ConvertBack(value);

         // The swap works in place on even-length data and pads odd-length data with a zero byte,
         // so the register count rounds up.
         if (IsLittleEndian) {
            convertedNum = convertedNum.ModbusByteSwapping();
         }

         var registers = convertedNum.ToModbusUshorts();

         // This needs an even register count whenever there are two or more. With IsLittleEndian
         // true and IsLittleEndianWords false, bytes {1,2,3,4} pack on a little-endian host to
         // {0x0102,0x0304} and are sent as {0x0304,0x0102}.
         if (!IsLittleEndianWords) {
            ModbusExtensions.WordSwap(registers);
         }

         if (_canWriteMultiple) {
            await WriteMultipleRegisters(master, slaveAddress, ModbusAddress.Value, registers);
         }
         else {
            await WriteBySingleRegister(master, slaveAddress, ModbusAddress.Value, registers);
         }
      }

      /// <summary>
      /// Registers are written one per request at successive addresses, so a failing request leaves
      /// the earlier registers already written.
      /// </summary>
      async Task WriteBySingleRegister(ModbusMaster master, byte slaveAddress, ushort address, ushort[] value) {
         for (var i = 0; i < value.Length; i++) {
            await master.WriteSingleRegisterAsync(slaveAddress, (ushort)(address + i), value[i]);
         }
      }

      async Task WriteMultipleRegisters(ModbusMaster master, byte slaveAddress, ushort address, ushort[] value) {
         await master.WriteMultipleRegistersAsync(slaveAddress, address, value);
      }

      public override async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue) {
         if (ModbusAddress == null) {
            return oldValue;
         }

         var registers = await master.ReadHoldingRegistersAsync(slaveAddress, ModbusAddress.Value, DataLength);

         // Word order is undone first and byte order last, the reverse of the order used in
         // WriteData.
         if (!IsLittleEndianWords) {
            ModbusExtensions.WordSwap(registers);
         }

         var rawData = registers.FromModbusUshorts();

         if (IsLittleEndian) {
            rawData = rawData.ModbusByteSwapping();
         }

         return Converter.Update(rawData, oldValue);
      }
   }
}
