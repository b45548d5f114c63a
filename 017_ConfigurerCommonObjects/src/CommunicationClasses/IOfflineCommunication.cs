namespace Configurer.CommonObjects.CommunicationClasses
{
    /// <summary>
    /// The communication that holds devices with no link, exported apart from the protocol plug-ins.
    /// </summary>
    public interface IOfflineCommunication : ICommunication
    {
    }
}
