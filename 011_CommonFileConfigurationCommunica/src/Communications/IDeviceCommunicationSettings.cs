/*
 * Contract for device connection settings, exposing only the device address as text.
 */
namespace CommonFileConfigurationCommunication.Communications
{
    public interface IDeviceCommunicationSettings
    {
        string Address { get; }
    }
}
