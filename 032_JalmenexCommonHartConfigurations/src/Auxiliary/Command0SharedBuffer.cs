/*
 * Holds the fields parsed from a command 0 reply, kept inside a SharedReadBuffer between calls.
 * Reset clears only IsValid, so the byte fields keep their old values after a reset and IsValid
 * alone tells whether they are stale.
 */
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Auxiliary
{
    public class Command0SharedBuffer : ISharedBuffer
    {
        public bool IsValid { get; set; }

        public byte Header { get; set; }
        public byte[] DeviceType { get; set; }
        public byte PreamblesCount { get; set; }
        public byte ProtocolRevision { get; set; }
        public byte DeviceRevision { get; set; }
        public byte SoftwareRevision { get; set; }
        public byte HardwareRevision { get; set; }
        public byte PhysicalSignalingCode { get; set; }
        public byte Flags { get; set; }
        public byte[] DeviceId { get; set; }

        public void Reset()
        {
            IsValid = false;
        }
    }
}
