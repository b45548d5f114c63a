/*
 * Keeps one buffer for each of commands 0, 1, 2 and 15. The buffers are created once in the
 * constructor and then reused, so values from one exchange stay available to later reads of the
 * same command.
 */
namespace Jalmenex.Common.HartConfigurations.Auxiliary
{
    public class SharedReadBuffer
    {
        public Command0SharedBuffer Command0Buffer { get; set; }
        public Command1SharedBuffer Command1Buffer { get; set; }
        public Command2SharedBuffer Command2Buffer { get; set; }
        public Command15SharedBuffer Command15Buffer { get; set; }

        public SharedReadBuffer()
        {
            Command0Buffer = new Command0SharedBuffer();
            Command1Buffer = new Command1SharedBuffer();
            Command2Buffer = new Command2SharedBuffer();
            Command15Buffer = new Command15SharedBuffer();
        }

        /// <summary>
        /// Marks all four buffers invalid without clearing their fields.
        /// </summary>
        public void Reset()
        {
            Command0Buffer.Reset();
            Command1Buffer.Reset();
            Command2Buffer.Reset();
            Command15Buffer.Reset();
        }
    }
}
