/*
 * Abstract base for the Modbus, Jalmenex and HART settings. Each is listed in XmlInclude so it can
 * be loaded through this type. Every new instance gets a fresh Guid Id unless one is loaded or
 * set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.Communications
{
    [Serializable]
    [XmlInclude(typeof(ModbusCommunication))]
    [XmlInclude(typeof(JalmenexCommunication))]
    [XmlInclude(typeof(HartCommunication))]
    public abstract class NodeCommunication: ICloneable
    {
        public abstract object Clone();

        public abstract int GetIdentityHashCode();

        [XmlAttribute]
        [ReadOnly(true)]
        public Guid Id { get; set; } = Guid.NewGuid();

        public abstract string GetIdentityHashCodeMd5();
    }
}
