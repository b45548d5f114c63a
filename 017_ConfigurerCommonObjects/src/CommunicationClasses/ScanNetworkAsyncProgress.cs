/*
 * Carries one device found during a network scan, as a progress report item.
 */
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public class ScanNetworkAsyncProgress
    {
        public ScanNetworkAsyncProgress(Device device)
        {
            Device = device;
        }

        public Device Device { get; private set; }
    }
}
