using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Calibration.Configuration.Communications
{
    /// <summary>
    /// Единица канала связи
    /// </summary>
    [Serializable]
    [DataContract]
    [XmlInclude(typeof(ModbusCommunication))]
    [XmlInclude(typeof(JalmenexCommunication))]
    public abstract class NodeCommunication : ICloneable
    {
        /// <summary>
        /// Идентификатор для идентификации элемента с многоуровневом дереве элеметов
        /// </summary>
        [field: NonSerialized]
        [IgnoreDataMember]
        private Guid _id;

        /// <summary>
        /// Implementations return a copy; the copy gets a fresh Id only if it is built through the
        /// constructor or deserialized.
        /// </summary>
        public abstract object Clone();

        protected NodeCommunication()
        {
            // Each instance gets its own Id so tree items can be told apart, even when their
            // settings are equal.
            _id = Guid.NewGuid();
        }

        [IgnoreDataMember]
        public Guid Id => _id;

        /// <summary>
        /// Генерирует новый ID при загрузке из файла
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // Deserialization skips the constructor and the field is not serialized, so without
            // this a loaded node would keep an empty Guid.
            _id = Guid.NewGuid();
        }
    }
}
