/*
 * Looks up the live device and its owning communication for a project device's communication, and
 * returns them together as DeviceCommunicationData. For an MxDeviceCommunication it searches an
 * auto-detection communication, chosen by whether the settings are serial or TCP. For any other
 * communication it scans every communication's device configurations for a matching identity hash
 * and reads that configuration. A lookup that finds nothing still returns a
 * DeviceCommunicationData with null members.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.Models;

namespace FenleLix.InfrastructureLayer.Details.Services
{
    public class SearchDeviceConfigurationService : ISearchDeviceConfigurationService
    {
        /// <summary>
        /// Matched with string.Equals, which is ordinal and case-sensitive, so the protocol name
        /// must match exactly.
        /// </summary>
        private const string AutoDetectionProtocolName = "Auto Detection Protocol";

        public async Task<DeviceCommunicationData> SearchDeviceConfiguration(ViewModels.DeviceViewModel deviceViewModel, MainApplicationModel model)
        {
            var hash = deviceViewModel.Device.DeviceCommunication.IdentityHash;
            if (deviceViewModel.Device.DeviceCommunication is MxDeviceCommunication mxDeviceCommunication)
            {
                if (mxDeviceCommunication.GetCommunicationSettings() is SerialCommunicationSettings)
                    return await GetDeviceCommunicationDataForMxRsCommunication(model, deviceViewModel.Device.DeviceCommunication);

                if (mxDeviceCommunication.GetCommunicationSettings() is TcpCommunicationSettings)
                    return await GetDeviceCommunicationDataForMxTcpCommunication(model);
            }
            else
            {
                return await GetDeviceCommunicationDataForFileCommunication(model, hash);
            }
            // Only an Mx communication whose settings are neither serial nor TCP gets here. The
            // result is then null itself, not a DeviceCommunicationData with null members.
            return null;
        }

        private static async Task<DeviceCommunicationData> GetDeviceCommunicationDataForMxRsCommunication(
            MainApplicationModel model, IDeviceCommunication deviceCommunication)
        {
            var resultDevice = (Configurer.CommonObjects.ProjectClasses.Device)null;
            var resultCommunication = (ICommunication)null;
            // Takes the first auto-detection communication that owns at least one serial port
            // channel. Model.Communications lists the online communications ahead of the offline
            // ones.
            var communication = model.Communications.FirstOrDefault(com => string.Equals(com.ProtocolName, AutoDetectionProtocolName)
                                                                               && com.Channels.Any(channel => channel is SerialPortChannel));
            // Resolved before the null check; the ?. yields a null channel when no communication
            // matched.
            var channel = communication?.GetChannel(deviceCommunication);
            if (communication != null)
            {
                // The search is passed an empty string and CancellationToken.None, so it cannot be
                // cancelled from here.
                resultDevice = await communication.FindDeviceAsync(channel, "", CancellationToken.None);
                resultCommunication = communication;
            }

            return new DeviceCommunicationData(resultDevice, resultCommunication);
        }

        private static async Task<DeviceCommunicationData> GetDeviceCommunicationDataForMxTcpCommunication(
            MainApplicationModel model)
        {
            var resultDevice = (Configurer.CommonObjects.ProjectClasses.Device)null;
            var resultCommunication = (ICommunication)null;
            // The TCP case needs a communication with no serial channels at all. All is true for
            // an empty channel list, so a communication without channels also qualifies and is
            // then searched with a null channel.
            var communication = model.Communications.FirstOrDefault(com => string.Equals(com.ProtocolName, AutoDetectionProtocolName)
                                                                          && com.Channels.All(channel => !(channel is SerialPortChannel)));
            if (communication != null)
            {
                resultDevice = await communication.FindDeviceAsync(communication.Channels.FirstOrDefault(com => !(com is SerialPortChannel)),
                    "", CancellationToken.None);
                resultCommunication = communication;
            }

            return new DeviceCommunicationData(resultDevice, resultCommunication);
        }

        private static async Task<DeviceCommunicationData> GetDeviceCommunicationDataForFileCommunication(
            MainApplicationModel model, string hash)
        {
            var deviceConfiguration = (Configurer.CommonObjects.Interfaces.IDeviceConfiguration)null;
            var device = (Configurer.CommonObjects.ProjectClasses.Device)null;
            var communication = (ICommunication)null;
            // Communications are tried in order, and the loop stops at the first one holding a
            // configuration with the same IdentityHash. A duplicate hash in a later communication
            // is never read.
            foreach (var communicationProvider in model.Communications)
            {
                deviceConfiguration =
                    communicationProvider.DeviceConfigurations.FirstOrDefault(
                        e => e.IdentityHash == hash);
                if (deviceConfiguration != null)
                {
                    device = await communicationProvider.ReadConfiguration(deviceConfiguration);
                    communication = communicationProvider;
                    break;
                }
            }

            return new DeviceCommunicationData(device, communication);
        }
    }
}
