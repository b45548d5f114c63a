/*
 * Immutable payload for one Metrica event. Under data-contract serialization only ClientId and
 * Value are written; Name lacks [DataMember] and is passed separately as the event name.
 */
using System;
using System.Runtime.Serialization;

namespace FenleLix.InfrastructureLayer.Details.Analytics
{
    [Serializable]
    [DataContract]
    public class YandexAnalyticsEvent
    {
        public string Name { get; }

        [DataMember]
        public string ClientId { get; }

        [DataMember]
        public string Value { get; }

        public YandexAnalyticsEvent(string clientId, string name, string value)
        {
            ClientId = clientId;
            Name = name;
            Value = value;
        }
    }
}
