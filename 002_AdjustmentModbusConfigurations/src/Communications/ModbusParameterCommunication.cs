using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Adjustment.ModbusConfigurations.Converters;
using Modbus.Device;

namespace Adjustment.ModbusConfigurations.Communications
{
    [DataContract]
    public abstract class ModbusParameterCommunication : IParametersCommunication
    {
        /// <summary>
        /// Null means the parameter has no register and is skipped when reading.
        /// </summary>
        [DataMember]
        private readonly ushort? _modbusAddress;

        [DataMember]
        private readonly ushort _dataLength;

        [DataMember]
        private readonly IModbusValueConverter _converter;

        [DataMember]
        private readonly string _name;

        [DataMember]
        private readonly bool _isLittleEndian;

        [DataMember]
        private readonly bool _isLittleEndianWords;

        public abstract string ReadFunctionName { get; }
        public abstract string WriteFunctionName { get; }

        public abstract Task WriteData(ModbusMaster master, byte slaveAddress, object value);
        public abstract Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue);
        #region Properties

        public string Name => _name;

        public IModbusValueConverter Converter => _converter;

        public string DataType => _converter.ValueType;

        [DataMember]
        public object Id { get; private set; }

        public ushort DataLength => _dataLength;

        public ushort? ModbusAddress => _modbusAddress;

        public bool IsLittleEndian => _isLittleEndian;


        public bool IsLittleEndianWords => _isLittleEndianWords;

        [IgnoreDataMember]
        public List<Type> KnownTypes
        {
            get
            {
                var types = new List<Type> {GetType()};
                if (_converter != null)
                    types.Add(_converter.GetType());
                return types;
            }
        }

        #endregion

        /// <summary>
        /// Create command that can read from modbus slave device
        /// </summary>
        /// <param name="name">Just a command name</param>
        /// <param name="id">Id of the command</param>
        /// <param name="modbusAddress">Address of the command in modbus registry</param>
        /// <param name="dataLength">Length of the data</param>
        /// <param name="converter">Specify the conversion between the raw data received from the device and the Adjustment CLS internal type</param>
        /// <param name="isLittleEndian">if true, data will be byte swapped - <example>{0x23, 0x43, 0x5B, 0x13} => {0x13, 0x5B, 0x43, 0x23}</example></param>
        /// <param name="isLittlEndianWords">if false, first word will be last - <example>{AB, CD} => {CD, AB}</example></param>
        protected ModbusParameterCommunication(string name, object id, ushort? modbusAddress, uint dataLength,
            IModbusValueConverter converter, bool isLittleEndian = false, bool isLittlEndianWords = true)
        {
            _name = name;
            Id = id;
            _modbusAddress = modbusAddress;
            // The cast keeps only the low 16 bits, so a length of 65536 becomes 0 and no exception
            // is raised.
            _dataLength = (ushort) dataLength;
            _isLittleEndian = isLittleEndian;
            _isLittleEndianWords = isLittlEndianWords;
            _converter = converter;
        }

        public override bool Equals(object obj)
        {
            ModbusParameterCommunication value = obj as ModbusParameterCommunication;
            if (value == null)
            {
                return false;
            }

            return Equals(value);
        }

        /// <summary>
        /// Name, converter and byte order take no part in equality, so two parameters with the same
        /// address, length and Id are equal even if they decode differently. Id must not be null
        /// here.
        /// </summary>
        protected bool Equals(ModbusParameterCommunication other) =>
            _modbusAddress == other._modbusAddress &&
            _dataLength == other._dataLength &&
            Id.Equals(other.Id);

        public override int GetHashCode()
        {
            // This must hash the same three fields that Equals compares, otherwise hashed
            // collections break; 397 spreads the values.
            return ((_modbusAddress.GetHashCode()*397) ^ _dataLength.GetHashCode())*397 ^ Id.GetHashCode();
        }

        public override string ToString()
        {
            // The register address is shown in hex, so 256 is printed as "100".
            return (_modbusAddress.HasValue) ? $"{Name}, registry:{_modbusAddress.Value.ToString("X")}" : Name;
        }
    }
}
