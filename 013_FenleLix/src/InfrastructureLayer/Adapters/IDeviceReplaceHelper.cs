/*
 * Contract that asynchronously replaces a device view model and returns the resulting one; the
 * password defaults to empty.
 */
using System.Threading.Tasks;
using FenleLix.ViewModels;

namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface IDeviceReplaceHelper
    {
        Task<DeviceViewModel> Replace(DeviceViewModel deviceViewModel, string password = "");
    }
}
