/*
 * Maps a parameter onto a run of Modbus coils. Reads fetch DataLength coil states and reverse
 * their order when IsLittleEndianWords is false. Each state becomes a 1 or 0 byte, and these bytes
 * go with the previous value to the converter's Update. Writes run the converter's ConvertBack and
 * turn each byte into one coil. They apply the same reversal, then send the coils either in one
 * multiple-coil request or as one single-coil request per coil, chosen by the serialized
 * _canWriteMultiple flag. A null address makes both paths leave the device alone.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Modbus.Device;

namespace Adjustment.ModbusConfigurations.Communications {
   /// <summary>
   /// Coil parameter; each converted byte maps to one coil starting at the configured
   /// address.
   /// </summary>
   [DataContract]
   public class ModbusCoilsCommunication : ModbusParameterCommunication {
      /// <summary>
      /// Serialized with the parameter; it selects both the request path in WriteData and the
      /// function name reported by WriteFunctionName.
      /// </summary>
      [DataMember]
      private readonly bool _canWriteMultiple;

      public ModbusCoilsCommunication(
         string name, 
         object id, 
         ushort? modbusAddress, 
         uint dataLength, 
         Converters.IModbusValueConverter converter,
         bool canWriteMultiple,
         bool isLittleEndian = false,
         bool isLittlEndianWords = true) : base(name, id, modbusAddress, dataLength , converter, isLittleEndian, isLittlEndianWords) {
         _canWriteMultiple = canWriteMultiple;
      }

      public override string ReadFunctionName => Properties.Resources.ReadCoilsFunction;

      public override string WriteFunctionName =>
         _canWriteMultiple ? Properties.Resources.WriteMultipleCoilsFunction : Properties.Resources.WriteSingleCoilFunction;

      public override async Task WriteData(ModbusMaster master, byte slaveAddress, object value) {
         if (value == null || ModbusAddress == null) {
            return;
         }

         
         // Each converted byte maps to one coil, nonzero meaning on, matching the read path; at
         // most DataLength coils are written.
         var bitArray = Converter.ConvertBack(value).Take(DataLength);
         var valuesToWrite = new List<bool>();

         foreach (var item in bitArray) {
            valuesToWrite.Add(item != 0);
         }

         // The reversal mirrors ReadData, so a value written and read back keeps its coil order;
         // with DataLength 3 and converted bytes {1,0,0}, the coils are sent as
         // {false,false,true}.
         if (!IsLittleEndianWords) {
            valuesToWrite.Reverse();
         }

         if (_canWriteMultiple) {
            await WriteMultipleCoils(master, slaveAddress, ModbusAddress.Value, valuesToWrite.ToArray());
         }
         else {
            await WriteBySingleCoil(master, slaveAddress, ModbusAddress.Value, valuesToWrite.ToArray());
         }
      }


      /// <summary>
      /// Each coil goes to the start address plus its index, and the requests are awaited in order,
      /// so a failing request stops the rest with the earlier coils already changed.
      /// </summary>
      async Task WriteBySingleCoil(ModbusMaster master, byte slaveAddress, ushort address, bool[] value) {
         for (var i = 0; i < value.Length; i++) {
            await master.WriteSingleCoilAsync(slaveAddress, (ushort)(address + i), (bool)value[i]);
         }
      }

      async Task WriteMultipleCoils(ModbusMaster master, byte slaveAddress, ushort address, bool[] value) {
         await master.WriteMultipleCoilsAsync(slaveAddress, address, value);
      }

      public override async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue) {
         if (ModbusAddress == null) {
            return oldValue;
         }

         var rawData = await master.ReadCoilsAsync(slaveAddress, ModbusAddress.Value, DataLength);

         if (!IsLittleEndianWords) {
            rawData = rawData.Reverse().ToArray();
         }

         return Converter.Update(System.Array.ConvertAll(rawData, b => b ? (byte)1 : (byte)0), oldValue);

      }
   }
}
