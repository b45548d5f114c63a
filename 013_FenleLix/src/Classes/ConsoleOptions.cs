using CommandLine;

namespace FenleLix.Classes
{
    /// <summary>
    /// Command-line options of the configurer that the application update reads.
    /// </summary>
    public class ConsoleOptions
    {
        /// <summary>
        /// Update from the test release: handed on to the updater as "-t".
        /// </summary>
        [Option('t', "test", Required = false)]
        public bool IsStestUpdate { get; set; }
    }
}
