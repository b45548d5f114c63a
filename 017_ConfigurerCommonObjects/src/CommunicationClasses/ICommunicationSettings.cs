namespace Configurer.CommonObjects.CommunicationClasses
{
    /// <summary>
    /// Connection settings of a device communication, kept so the connection can be restored.
    /// </summary>
    public interface ICommunicationSettings
    {
    }
}
