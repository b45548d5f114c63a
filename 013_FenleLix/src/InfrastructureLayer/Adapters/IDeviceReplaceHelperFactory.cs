/*
 * Contract that builds a device replace helper for one device communication, given the main window
 * view model as parent.
 */
using Configurer.CommonObjects.CommunicationClasses;
using FenleLix.ViewModels;

namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface IDeviceReplaceHelperFactory
    {
        IDeviceReplaceHelper GetDeviceReplaceHelper(MainWindowViewModel parentViewModel,
            IDeviceCommunication deviceCommunication);
    }
}
