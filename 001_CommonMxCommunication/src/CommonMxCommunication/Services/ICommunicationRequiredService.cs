using CommonMxCommunication.Communications;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// The CommunicationRequiredService interface.
    /// </summary>
    public interface ICommunicationRequiredService
    {
        /// <summary>
        /// Gets or sets the Communication.
        /// </summary>
        MxDeviceCommunication Communication { get; set; }
    }
}
