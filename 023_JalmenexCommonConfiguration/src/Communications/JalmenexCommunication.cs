/*
 * Binds a node to a named value with a Jalmenex data type, a channel index and an optional index.
 * The data type is written as a nested XML element and the other fields as attributes. Id is left
 * out of both identity hashes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jalmenex.CommonConfiguration.Communications.JalmenexDataType;
using Jalmenex.CommonConfiguration.Extensions;

namespace Jalmenex.CommonConfiguration.Communications
{
    [Serializable]
    public class JalmenexCommunication : NodeCommunication
    {
        [XmlAttribute]
        public string HashName { get; set; }
        public JalmenexBase JalmenexDataType { get; set; }
        [XmlAttribute]
        public int ChannelIndex { get; set; }
        [XmlAttribute]
        public bool IsIndexed { get; set; }
        [XmlAttribute]
        public int Index { get; set; }

        /// <summary>
        /// The data type is copied through its own Clone, and a null one stays null. Id is not
        /// copied, so the clone gets a new Guid.
        /// </summary>
        public override object Clone()
        {
            return new JalmenexCommunication
            {
                HashName = this.HashName,
                JalmenexDataType = (JalmenexBase)this.JalmenexDataType?.Clone(),
                IsIndexed = this.IsIndexed,
                Index = this.Index,
                ChannelIndex = this.ChannelIndex
            };
        }

        /// <summary>
        /// The data type counts only by its ToString name, so Size and IsBcd leave this hash
        /// unchanged; IsIndexed is left out too. JalmenexDataType must be set, or this throws.
        /// </summary>
        public override int GetIdentityHashCode()
        {
            // ChannelIndex and Index both weigh 23, so swapping them keeps the sum: 2 and 5, or 5
            // and 2, both add 161.
            return 17 +
                23 * this.HashName.CalculateHash() +
                23 * this.JalmenexDataType.ToString().CalculateHash() +
                23 * this.ChannelIndex +
                23 * this.Index;
        }

        /// <summary>
        /// The data type object itself is passed here, not its ToString name.
        /// </summary>
        public override string GetIdentityHashCodeMd5() =>
            new List<object> { HashName, JalmenexDataType, ChannelIndex, Index }.CalculateObjectCollectionHashMd5();
    }
}
