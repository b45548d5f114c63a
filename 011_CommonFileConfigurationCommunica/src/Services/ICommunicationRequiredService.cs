/*
 * Marks a service that needs a loader to reach its device.
 */
using CommonFileConfigurationCommunication.Communications.Loaders;

namespace CommonFileConfigurationCommunication.Services
{
    public interface ICommunicationRequiredService
    {
        ILoader Loader { get; }
    }
}
