/*
 * Picks the per-command buffer from a SharedReadBuffer by the runtime type of a read
 * communication. Reads and writes tied to the same command type therefore get the same buffer
 * object.
 */
using System;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Auxiliary
{
    public static class SharedBufferSelector
    {
        public static ISharedBuffer GetBuffer(IHartReadCommunication communication, SharedReadBuffer buffer)
        {
            if (communication is HartCommand0Communication)
            { return buffer.Command0Buffer;}

            if (communication is HartCommand1Communication)
            { return buffer.Command1Buffer;}

            if (communication is HartCommand2Communication)
            { return buffer.Command2Buffer; }

            if (communication is HartCommand15Communication)
            { return buffer.Command15Buffer;}

            // Any other type ends here, and so does a null communication, because every is-test is
            // false for null.
            throw new ArgumentOutOfRangeException("communication", "Unsupported communication");
        }
    }
}
