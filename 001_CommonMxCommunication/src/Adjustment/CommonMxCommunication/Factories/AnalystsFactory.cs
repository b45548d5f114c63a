using Adjustment.CommonMxCommunication.Interfaces;
using Adjustment.CommonMxCommunication.Strategies;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Strategies;

namespace CommonMxCommunication.Factories
{
    /// <summary>
    /// The analysts factory.
    /// </summary>
    public static class AnalystsFactory
    {
        /// <summary>
        /// The get device function analyst.
        /// </summary>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <returns>
        /// The <see cref="IDeviceFunctionAnalyst"/>.
        /// </returns>
        public static IDeviceFunctionAnalyst GetDeviceFunctionAnalyst(string version, object addition = null)
        {
            // The version argument is ignored; every device gets the version 1 analyst.
            return new DeviceFunctionAnalystVersion1(addition);
        }

        public static ITreeOptionAnalist GetTreeOptionAnalist(string version)
        {
            return new TreeOptionAnalistVersion1();
        }

    }
}
