/*
 * Holds the raw fixed current and percent-of-range bytes for command 2. Reset clears only IsValid.
 */
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Auxiliary
{
    public class Command2SharedBuffer : ISharedBuffer
    {
        public bool IsValid { get; set; }

        public byte[] FixedCurrentValue { get; set; }
        public byte[] PercentOfRange { get; set; }

        public void Reset()
        {
            IsValid = false;
        }
    }
}
