/*
 * Keeps the IDefaultValueManager passed at construction. It is exposed read-only and only inside
 * this assembly.
 */
using Jalmenex.CommonConfiguration.Interfaces;

namespace Jalmenex.CommonConfiguration.ConfigurationSettings
{
    internal class NodeConfigurationSettings
    {
        public NodeConfigurationSettings(IDefaultValueManager defaultValueManager)
        {
            this.DefaultValueManager = defaultValueManager;
        }

        internal IDefaultValueManager DefaultValueManager { get; }
    }
}
