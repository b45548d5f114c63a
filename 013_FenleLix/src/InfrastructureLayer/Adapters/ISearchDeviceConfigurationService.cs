/*
 * Contract that asynchronously looks up communication data for a device view model, using the main
 * application model.
 */
using System.Threading.Tasks;
using FenleLix.Models;
using FenleLix.ViewModels;

namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface ISearchDeviceConfigurationService
    {
        Task<DeviceCommunicationData> SearchDeviceConfiguration(DeviceViewModel deviceViewModel, MainApplicationModel model);
    }
}
