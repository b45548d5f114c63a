using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using ConfigParameter = Jalmenex.CommonConfiguration.TreeNodes.Parameter;

namespace CommonMxCommunication.Factories
{
    public partial class CustomParameterFactory
    {
        /// <summary>
        /// An Mx device is reached over Modbus only, so a parameter with any other link, or none,
        /// gets no communication and is never read or written.
        /// </summary>
        private static IParametersCommunication CreateCommunication(ConfigParameter configParameter, ElementType type)
        {
            return null;
        }
    }
}
