using Configurer.CommonObjects.Interfaces;

namespace CommonMxCommunication.Helpers
{
    /// <summary>
    /// An Mx device restarts by itself once its firmware or configuration is written, so there is
    /// no command to send: the reboot is always accepted.
    /// </summary>
    public class RebootingManager : IRebootingManager
    {
        public bool Reboot()
        {
            return true;
        }
    }
}
