/*
 * Maps one device parameter onto a block of Modbus holding registers. Writing turns the value into
 * bytes through the converter, packs them into 16-bit words with ToModbusUshorts and sends them
 * with WriteMultipleRegistersAsync. Reading fetches _wordsLength registers, unpacks them with
 * FromModbusUshorts and lets the converter merge the bytes into the old value. The constructor
 * fixes the register count once from the value length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Adjustment.CommonMxCommunication.ExtensionMethods;
using Configurer.CommonObjects.CommunicationClasses;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;
using Modbus.Device;

namespace CommonMxCommunication.Communications
{
    [DataContract]
    public class ParameterCommunication: IParametersCommunication
    {
        [DataMember] private readonly ushort? _modbusRegistry;
        [DataMember] private readonly ushort _wordsLength;
        [DataMember] private readonly IModbusValueConverter _converter;
        [DataMember] private readonly int _index;

        [DataMember]
        public object Id { get; private set; }

        /// <summary>
        /// A new list is built from DeviceModbusConnection.KnownTypes on every access.
        /// </summary>
        public List<Type> KnownTypes => DeviceModbusConnection.KnownTypes.ToList();

        internal int Index
        {
            get { return _index; }
        }

        public IModbusValueConverter Converter
        {
            get { return _converter; }
        }

        internal string DataType
        {
            get { return _converter.ValueType; }
        }

        public ushort WordsLength
        {
            get { return _wordsLength; }
        }

        public ushort? ModbusRegistry
        {
            get { return _modbusRegistry; }
        }

        public async Task WriteRegistry(ModbusMaster master, byte slaveAddress, object value)
        {
            // With no value or no register address, the write is skipped without any device
            // traffic or error.
            if(value == null || ModbusRegistry == null) return;
            var modbusValue = _converter.ConvertBack(value).ToModbusUshorts();
            await
                master.WriteMultipleRegistersAsync(slaveAddress, (ushort)ModbusRegistry, modbusValue);
        }

        public async Task<object> ReadRegistry(ModbusMaster master, byte slaveAddress, object oldValue)
        {
            // A parameter with no register keeps its previous value and never touches the bus.
            if (ModbusRegistry == null) return oldValue;
            var responce =
                (await master.ReadHoldingRegistersAsync(slaveAddress, (ushort) ModbusRegistry, _wordsLength)).
                    FromModbusUshorts();
            return _converter.Update(responce, oldValue);
        }


        public ParameterCommunication(int index, object id, ushort? modbusRegistry, int valueLength, 
            ValueTypes valueType, IModbusValueConverter converter)
        {
            Id = id;
            _index = index;
            _modbusRegistry = modbusRegistry;
            if (valueType == ValueTypes.Enum)
            {
                // For Enum the length is divided by eight, rounding up: a length of 12 gives
                // (12+7)/8 = 2.
                valueLength = (valueLength + 7)/8; // делим округляя вверх
            }
            _converter = converter;
            // This rounds the byte count up to whole 16-bit registers: 5 bytes need 3 words and 4
            // bytes need 2.
            if (valueLength % 2 != 0)
            {
                _wordsLength = (ushort) ((valueLength + 1)/2);
            }
            else _wordsLength = (ushort) (valueLength/2);
        }

        public override bool Equals(object obj)
        {
            var d = obj as ParameterCommunication;
            return d != null && Equals(d);
        }

        protected bool Equals(ParameterCommunication other)
        {
            // Id and the converter are left out of the comparison. GetHashCode hashes the same
            // three fields, so hashing stays consistent with Equals.
            return _modbusRegistry == other._modbusRegistry && _wordsLength == other._wordsLength 
                && _index == other._index;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = _modbusRegistry.GetHashCode();
                hashCode = (hashCode*397) ^ _wordsLength.GetHashCode();
                hashCode = (hashCode*397) ^ _index;
                return hashCode;
            }
        }

        public override string ToString()
        {
            // The register address prints in hex, so 0x1A gives "1A". Without an address, the
            // index is printed.
            return _modbusRegistry != null ? _modbusRegistry.Value.ToString("X") : _index.ToString();
        }
    }
}
