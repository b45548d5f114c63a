/*
 * Reads one parameter's block of Modbus input registers from a slave and turns it into a value
 * with the parameter's converter. The 16-bit words get their word order fixed first, are then
 * flattened to bytes, get their byte order fixed, and only then reach the converter. Writing is
 * refused.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Adjustment.ModbusConfigurations.Converters;
using Adjustment.ModbusConfigurations.Extensions;
using Adjustment.ModbusConfigurations.Properties;
using Modbus.Device;

namespace Adjustment.ModbusConfigurations.Communications
{
    [DataContract]
    public class ModbusInputRegistersCommunication : ModbusParameterCommunication
    {
        public override string ReadFunctionName => Resources.ReadInputRegistersFunction;

        /// <summary>
        /// Input registers have no Modbus write function, so no write name is given.
        /// </summary>
        public override string WriteFunctionName => Resources.NoName;

        /// <param name="name">see <see cref="ModbusParameterCommunication"/></param>
        /// <param name="id">see <see cref="ModbusParameterCommunication"/></param>
        /// <param name="modbusAddress">see <see cref="ModbusParameterCommunication"/></param>
        /// <param name="dataLength">see <see cref="ModbusParameterCommunication"/></param>
        /// <param name="converter">see <see cref="ModbusParameterCommunication"/></param>
        /// <param name="isLittleEndian">see <see cref="ModbusParameterCommunication"/></param>
        /// <param name="isLittlEndianWords">see <see cref="ModbusParameterCommunication"/></param>
        public ModbusInputRegistersCommunication(string name, object id, ushort? modbusAddress, uint dataLength,
            IModbusValueConverter converter, bool isLittleEndian = false, bool isLittlEndianWords = true) :
            base(name, id, modbusAddress, dataLength, converter, isLittleEndian, isLittlEndianWords)
        {
        }

        /// <summary>
        /// Every call throws NotSupportedException, so writes must not be routed to this parameter
        /// type.
        /// </summary>
        public override Task WriteData(ModbusMaster master, byte slaveAddress, object value)
        {
            //can not write data to the inputs registers!
            throw new System.NotSupportedException();
        }

        public override async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue)
        {
            if (!ModbusAddress.HasValue)
            {
                // With no register address there is nothing to read, so the caller's previous
                // value comes back unchanged.
                return oldValue;
            }

            // DataLength is passed as the register count, so a length of 2 yields four bytes.
            ushort[] ushortData = await master.ReadInputRegistersAsync(slaveAddress, ModbusAddress.Value, DataLength);

            // Word order is fixed while the words are still whole, for example {AB, CD} becomes
            // {CD, AB}.
            if (!IsLittleEndianWords)
            {
                ModbusExtensions.WordSwap(ushortData);
            }

            byte[] data = ushortData.FromModbusUshorts();

            if (IsLittleEndian)
                data = data.ModbusByteSwapping();

            // The converter gets the old value along with the new bytes.
            return Converter.Update(data, oldValue);
        }
    }
}
