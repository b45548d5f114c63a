/*
 * Read-only parameter over Modbus discrete inputs. ReadData fetches DataLength input states and
 * reverses their order when IsLittleEndianWords is false. It turns each state into a 1 or 0 byte
 * and passes the bytes with the previous value to the converter's Update. With no address, the
 * previous value comes back unchanged. The reported write function name is the NoName resource.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Modbus.Device;

namespace Adjustment.ModbusConfigurations.Communications {
   [DataContract]
   public class ModbusDiscreteInputsCommunication : ModbusParameterCommunication {
      public ModbusDiscreteInputsCommunication(
         string name,
         object id,
         ushort? modbusAddress,
         uint dataLength, 
       Converters.IModbusValueConverter converter, 
         bool isLittleEndian=false, 
         bool isLittlEndianWords=true) 
         : base(name, id, modbusAddress, dataLength, converter, isLittleEndian, isLittlEndianWords) {
      }

      public override string ReadFunctionName => Properties.Resources.ReadDiscreteInputsFunction;

      public override string WriteFunctionName => Properties.Resources.NoName;

      /// <summary>
      /// Writing always throws NotSupportedException, so callers must not try to write this
      /// parameter type.
      /// </summary>
      public override Task WriteData(ModbusMaster master, byte slaveAddress, object value) {
         throw new NotSupportedException();
      }

      public override async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue) {
         if (ModbusAddress == null) {
            return oldValue;
         }

         var rawData = await master.ReadInputsAsync(slaveAddress, ModbusAddress.Value, DataLength);

         if (!IsLittleEndianWords) {
            rawData = rawData.Reverse().ToArray();
         }

         return Converter.Update(System.Array.ConvertAll(rawData, b => b ? (byte)1 : (byte)0), oldValue);

      }
   }
}
