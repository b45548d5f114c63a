/*
 * Base for communication settings that gives each instance its own Guid identity, which is never
 * serialized, so the Id does not survive a round trip.
 */
using System;
using System.Runtime.Serialization;

namespace Calibration.Configuration.Communications
{
    [Serializable]
    [DataContract]
    public abstract class Communication
    {
        [NonSerialized]
        [IgnoreDataMember]
        private Guid _id;

        [IgnoreDataMember]
        public Guid Id => _id;

        protected Communication()
        {
            _id = Guid.NewGuid();
        }

        // Метод, вызываемый после десериализации объекта
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // Data contract deserialization does not run the constructor, so a fresh Id is
            // assigned here instead.
            _id = Guid.NewGuid();
        }
    }
}
