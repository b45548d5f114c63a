/*
 * Option with a fixed serialized Name and a serialized ValueSize that the class itself never
 * checks.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.Options
{
    [DataContract]
    public class ArchiveOption : IOption
    {
        [DataMember]
        public string Name { get; private set; } = "ArchiveOption";

        [DataMember]
        public long ValueSize { get; set; }
    }
}
