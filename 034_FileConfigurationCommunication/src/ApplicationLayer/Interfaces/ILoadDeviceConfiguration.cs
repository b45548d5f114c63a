/*
 * Declares the asynchronous contract for producing a device configuration from a selected
 * configuration view model, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.CommonConfiguration;
using CommunicationsUiControls.ViewModels;

namespace FileConfigurationCommunication.ApplicationLayer.Interfaces
{
    internal interface ILoadDeviceConfiguration
    {
        /// <summary>
        /// Both the caching proxy and the loader it wraps implement this.
        /// </summary>
        Task<DeviceConfiguration> LoadConfigurationAsync(DeviceConfigurationViewModel configurationViewModel, CancellationToken cancellationToken);
    }
}
