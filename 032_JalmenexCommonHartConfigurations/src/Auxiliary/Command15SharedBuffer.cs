/*
 * Holds the alarm, transfer function, unit, range and damping fields for command 15. Reset clears
 * only IsValid, so the old bytes stay in place and IsValid alone marks them as stale.
 */
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Auxiliary
{
    public class Command15SharedBuffer : ISharedBuffer
    {
        public bool IsValid { get; set; }

        public byte AlarmSelectionCode { get; set; }
        public byte TransferFunctionCode { get; set; }
        public byte PrimaryVariableUnit { get; set; }

        public byte[] PrimaryVariableUpperRangeValue { get; set; }
        public byte[] PrimaryVariableLowerRangeValue { get; set; }
        public byte[] PrimaryVariableDampingValue { get; set; }

        public void Reset()
        {
            IsValid = false;
        }
    }
}
