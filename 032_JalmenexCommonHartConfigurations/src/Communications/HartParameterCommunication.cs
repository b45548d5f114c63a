/*
 * Binds one named device parameter to a read command, a write command and a value converter.
 * ReadData runs the read through the command's IHartReadCommunication with the shared buffer
 * chosen for that command, and then lets the converter turn the raw bytes into a value. WriteData
 * runs the converter backwards and hands the bytes to the IHartWriteCommunication. The
 * communications come from factories keyed by the command enums given to the constructor, and
 * instances compare equal by Id alone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Converters;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.Extensions;
using Configurer.CommonObjects.ValueTypes;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public sealed class HartParameterCommunication : IParametersCommunication
    {
        /// <summary>
        /// Serialized with the object. Both ReadData and WriteData depend on it, and DataType
        /// reports its ValueType string.
        /// </summary>
        [DataMember]
        private readonly IHartValueConverter _converter;

        [DataMember]
        private readonly string _name;

        public string Name
        {
            get { return _name; }
        }

        public IHartValueConverter Converter
        {
            get { return _converter; }
        }

        public string DataType
        {
            get { return _converter.ValueType; }
        }

        /// <summary>
        /// Holds the read command enum's name, or the empty string when no read command was given.
        /// </summary>
        public string ReadFunctionName { get; }

        public string WriteFunctionName { get; }

        [DataMember]
        public Interfaces.IHartReadCommunication ReadCommunication { get; set; }

        [DataMember]
        private Interfaces.IHartWriteCommunication WriteCommunication { get; set; }

        [DataMember]
        public HartParameter ReadParameter { get; set; }

        [DataMember]
        private HartParameter WriteParameter { get; set; }

        //Для сериализации
        [IgnoreDataMember]
        public List<Type> KnownTypes
        {
            get
            {
                return new List<Type>
                {
                    typeof(HartParameterCommunication),
                };
            }
        }

        [DataMember]
        public object Id { get; private set; }

        [DataMember]
        private int _hashIdentity { get; set; }

        /// <summary>
        /// Puts the identity hash passed to the constructor and the given value, in that order,
        /// into a two-element list and hashes that list.
        /// </summary>
        public string GetIdentityHashCodeMd5(object value)
        {
            return new List<object> { _hashIdentity, value }.CalculateObjectCollectionHashMd5();
        }

        /// <summary>
        /// The value is converted to bytes first, so a converter that rejects it throws before
        /// anything is sent to the device.
        /// </summary>
        public async Task WriteData(HartCommunicationLite master, ShortAddress shortAddress,
            LongAddress longAddress, SharedReadBuffer sharedReadBuffer, object value)
        {
            var dataToWrite = _converter.ConvertBack(value);

            // The buffer is chosen from ReadCommunication, not WriteCommunication, so the write
            // gets the buffer of the read command's type. With no read command, GetBuffer throws
            // ArgumentOutOfRangeException.
            await
                WriteCommunication.WriteData(master, this, shortAddress, longAddress, this.WriteParameter,
                    SharedBufferSelector.GetBuffer(ReadCommunication, sharedReadBuffer), dataToWrite);
        }

        /// <summary>
        /// oldValue goes through to the converter. EnumHartConverter needs it for its list of
        /// possible values, while BaseSimpleTypeConverter types ignore it.
        /// </summary>
        public async Task<object> ReadData(HartCommunicationLite master, ShortAddress shortAddress, LongAddress longAddress,
            SharedReadBuffer sharedReadBuffer, object oldValue)
        {
            var rawValue = await ReadCommunication.ReadData(master, shortAddress,
                longAddress, ReadParameter, SharedBufferSelector.GetBuffer(ReadCommunication, sharedReadBuffer));
            return _converter.Update(rawValue, oldValue);
        }

        /// <summary>
        /// A null command leaves its function name empty and its communication null. A null
        /// parameter leaves ReadParameter or WriteParameter at the default value.
        /// </summary>
        public HartParameterCommunication(string name,
            HartReadCommand? readCommand, HartParameter? readParameter, HartWriteCommand? writeCommand, HartParameter? writeParameter
            , object id, int identityHash, IHartValueConverter converter)
        {
            _name = name;
            Id = id;
            _hashIdentity = identityHash;
            _converter = converter;

            ReadFunctionName = readCommand != null ? readCommand.Value.ToString() : string.Empty;
            WriteFunctionName = writeCommand != null ? writeCommand.Value.ToString() : string.Empty;

            ReadCommunication = readCommand != null ? Factories.HartReadCommunicationFactory.GetInstance(readCommand.Value) : null;
            WriteCommunication = writeCommand != null ? Factories.HartWriteCommunicationFactory.GetInstance(writeCommand.Value) : null;

            if (readParameter != null)
            {
                ReadParameter = readParameter.Value;
            }

            if (writeParameter != null)
            {
                WriteParameter = writeParameter.Value;
            }
        }

        /// <summary>
        /// Equality and the hash code use Id only. Two instances with the same Id but different
        /// commands or converters therefore count as the same key in a dictionary.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as HartParameterCommunication;
            if (other == null)
            {
                return false;
            }
            return Equals(other);
        }

        private bool Equals(HartParameterCommunication other)
        {
            return Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
