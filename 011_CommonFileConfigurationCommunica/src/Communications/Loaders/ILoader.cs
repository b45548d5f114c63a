/*
 * Base loader contract: device communication settings that can be read and replaced.
 */
namespace CommonFileConfigurationCommunication.Communications.Loaders
{
    public interface ILoader
    {
        IDeviceCommunicationSettings CommunicationSettings { get; set; }
    }
}
