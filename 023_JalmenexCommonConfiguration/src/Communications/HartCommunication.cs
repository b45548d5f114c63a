/*
 * Holds the HART read and write settings of a node as four nullable enums, each with a default.
 * Clone and both identity hashes use only these four, so the inherited Id never changes either
 * hash.
 */
using System;
using System.Collections.Generic;
using Jalmenex.CommonConfiguration.Extensions;

namespace Jalmenex.CommonConfiguration.Communications
{
    [Serializable]
    public class HartCommunication : NodeCommunication
    {
        [LocalizedDisplayName("HartReadCommand")]
        public HartReadCommand? HartReadCommand { get; set; } = Communications.HartReadCommand.Command0;
        [LocalizedDisplayName("HartReadParameter")]
        public HartParameter? HartReadParameter { get; set; } = HartParameter.DeviceId;
        [LocalizedDisplayName("HartWriteCommand")]
        public HartWriteCommand? HartWriteCommand { get; set; } = Communications.HartWriteCommand.Command34;
        [LocalizedDisplayName("HartWriteParameter")]
        public HartParameter? HartWriteParameter { get; set; } = HartParameter.DampingValue;

        /// <summary>
        /// Id is not copied, so the clone gets a fresh Guid from the base initializer while the
        /// four settings carry over.
        /// </summary>
        public override object Clone()
        {
            return new HartCommunication
            {
                HartReadCommand = this.HartReadCommand,
                HartReadParameter = this.HartReadParameter,
                HartWriteCommand = this.HartWriteCommand,
                HartWriteParameter = this.HartWriteParameter
            };
        }

        public override int GetIdentityHashCode()
        {
            // Each non-null setting adds 23 times its enum hash, which is its numeric value, and a
            // null adds nothing. With the defaults, Command0, DeviceId and Command34 add 0 and
            // DampingValue adds 23 × 6, giving 155.
            int hashCode = 17;

            if (HartReadCommand != null)
            {
                hashCode += 23 * HartReadCommand.Value.GetHashCode();
            }

            if (this.HartReadParameter != null)
            {
                hashCode += 23 * this.HartReadParameter.Value.GetHashCode();
            }

            if (this.HartWriteCommand != null)
            {
                hashCode += 23 * this.HartWriteCommand.Value.GetHashCode();
            }

            if (this.HartWriteParameter != null)
            {
                hashCode += 23 * this.HartWriteParameter.Value.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Passes the same four values, nulls included, in this order to
        /// CalculateObjectCollectionHashMd5.
        /// </summary>
        public override string GetIdentityHashCodeMd5() =>
            new List<object>
            {
                this.HartReadCommand, this.HartReadParameter, this.HartWriteCommand, this.HartWriteParameter
            }.CalculateObjectCollectionHashMd5();
    }
}
