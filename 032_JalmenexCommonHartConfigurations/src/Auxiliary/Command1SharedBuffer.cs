/*
 * Holds the primary variable unit and raw value for command 1. Reset clears only IsValid and
 * leaves both fields as they were.
 */
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Auxiliary
{
    public class Command1SharedBuffer : ISharedBuffer
    {
        public bool IsValid { get; set; }

        public byte PrimaryVariableUnit { get; set; }
        public byte[] PrimaryVariableValue { get; set; }

        public void Reset()
        {
            IsValid = false;
        }
    }
}
