/*
 * Ties one configurable parameter to its device location and to a converter. The location is a
 * hash name, a channel and an optional index. WriteData turns the parameter's value into bytes and
 * hands them to a JalmenexMasterLoader. ReadData fetches bytes from the loader and converts them
 * back, passing the current value as context. Equality and hashing use the location and Id, not
 * the converter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.Extensions;

namespace CommonFileConfigurationCommunication.Communications
{
    [DataContract]
    public class JalmenexParameterCommunication : IParametersCommunication
    {
        [DataMember] public string Hash { get; set; }
        /// <summary>
        /// Null when the init data is not indexed.
        /// </summary>
        [DataMember] public ushort? Index { get; set; }
        [DataMember] public int ChannelIndex { get; set; }
        /// <summary>
        /// Serialized along with the location, so the byte layout travels with the parameter.
        /// </summary>
        [DataMember] public JalmenexIoConverterWrapper Converter { get; set; }
        /// <summary>
        /// Private but serialized, so GetIdentityHashCodeMd5 gives the same digest after
        /// deserialization.
        /// </summary>
        [DataMember] private int _hashIdentity { get; set; }

        public JalmenexParameterCommunication(JalmenexCommunication initData,
            JalmenexIoConverterWrapper convertor)
        {
            Id = initData.Id;
            Hash = initData.HashName;
            ChannelIndex = initData.ChannelIndex;
            _hashIdentity = initData.GetIdentityHashCode();
            Index = null;
            // Index is cast to ushort and set only when IsIndexed is true.
            if (initData.IsIndexed)
            {
                Index = (ushort)initData.Index;
            }

            Converter = convertor;
        }

        [DataMember]
        public object Id { get; private set; }

        [IgnoreDataMember]
        public List<Type> KnownTypes
        {
            // Returns a new list on each call.
            get { return new List<Type> { typeof(JalmenexParameterCommunication) }; }
        }


        public string GetIdentityHashCodeMd5(object value)
        {
            // MD5 is taken over the identity hash and the given value together, so one parameter
            // with two different values gives two different digests.
            return new List<object> { _hashIdentity, value }.CalculateObjectCollectionHashMd5();
        }

        public async Task WriteData(JalmenexMasterLoader loader, Parameter parameter)
        {
            // The conversion runs first, so a wrong value type throws before anything is sent.
            var valueToWrite = Converter.Convert(parameter.Value);
            await loader.WriteData(valueToWrite, Hash, ChannelIndex, Index);
        }

        public async Task<object> ReadData(JalmenexMasterLoader loader, Parameter parameter)
        {
            var val = await loader.ReadData(Hash, ChannelIndex, Index);
            // The current value is passed as oldValue. The enum converter needs it to find the
            // possible values.
            return Converter.ConvertBack(val, parameter.Value);
        }

        public override bool Equals(object obj)
        {
            JalmenexParameterCommunication objAsPart = obj as JalmenexParameterCommunication;
            // Any other type, or null, is never equal.
            if (objAsPart == null) return false;
            return Equals(objAsPart);
        }

        protected bool Equals(JalmenexParameterCommunication other)
        {
            // Equality looks at Hash, ChannelIndex, Index and Id; GetHashCode mixes Hash and Id.
            return string.Equals(Hash, other.Hash) && ChannelIndex == other.ChannelIndex &&
                Index == other.Index && object.Equals(Id, other.Id);
        }

        public override int GetHashCode()
        {
            // A null Hash or Id contributes 0. Objects equal under Equals share both fields, so
            // they get the same hash.
            return ((Hash != null ? Hash.GetHashCode() : 0) * 397) ^
                (Id != null ? Id.GetHashCode() : 0);
        }
    }
}
