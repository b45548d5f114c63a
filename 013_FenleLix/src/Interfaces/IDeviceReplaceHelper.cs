/*
 * Declares an asynchronous replacement of a device view model that takes an optional password and
 * returns a device view model.
 */
using System.Threading.Tasks;
using FenleLix.ViewModels;

namespace FenleLix.Interfaces
{
    public interface IDeviceReplaceHelper
    {
        Task<DeviceViewModel> Replace(DeviceViewModel deviceViewModel, string password = "");
    }
}
