using Adjustment.CommonMxCommunication.Interfaces;
using Adjustment.CommonMxCommunication.Strategies;

namespace Adjustment.CommonMxCommunication.Factories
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
        public static IDeviceFunctionAnalyst GetDeviceFunctionAnalyst(string version, object addition)
        {
            // The version argument is ignored; every device gets the version 1 analyst.
            return new DeviceFunctionAnalystVersion1(addition);
        }

    }
}
