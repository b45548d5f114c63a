/*
 * Serializable struct pairing a display title with an integer code. ToString returns the title,
 * and the default value has a null title and code 0.
 */
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.ValueTypes
{
    [DataContract]
    public struct Enum
    {
        [DataMember]
        public string Title { get; private set; }

        [DataMember]
        public int Value { get; private set; }

        public Enum(string title, int value) : this()
        {
            Title = title;
            Value = value;
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
