/*
 * Carries a single unsigned 16-bit value as a data-contract member for serialization.
 */
using System.Runtime.Serialization;
using FenleLix.Localization.Properties;
using System;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    [DataContract]
    public class AttributeSharedRegister
    {
        [DataMember]
        public UInt16 Value { get; set; }       
    }
}
