/*
 * Defines the contract for one communication protocol. It finds devices over the protocol's
 * channels and supplies WPF views for scanning, finding, port settings and replacement. It also
 * lists the device configurations it knows and binds device communications to channels. The Can
 * and Is flags tell callers which of these operations to offer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Xml.Serialization;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
    public interface ICommunication
    {
        /// <summary>
        /// Returns every device found, reports progress through the given IProgress, and takes a
        /// token so the caller can cancel the scan.
        /// </summary>
        Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken);
        /// <summary>
        /// Looks for a single device on the channel, where ScanNetworkAsync returns a list.
        /// </summary>
        Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken);
        bool CanSearchDevice { get; }
        bool CanReplaceCommunication { get; }
        IEnumerable<CommunicationChannel> Channels { get; }

        string Title { get; }
        string ProtocolName { get; }
        ContentControl ScanContentControl { get; }
        ContentControl FindDeviceContentControl { get; }
        ContentControl PortContentControl { get; }
        ContentControl CommonProtocolView { get; }
        ContentControl ReplaceCommunicationView { get; }
        bool IsNetworkScanAvailable { get; }
        bool IsNetworkFindAvailable { get; }
        /// <summary>
        /// A protocol's own known types, alongside those that IAttributesCommunication and
        /// IParametersCommunication expose.
        /// </summary>
        List<Type> KnownTypes { get; }
        IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; }
        bool Visible { get; }
        /// <summary>
        /// Builds a Device asynchronously from one configuration, such as an entry of
        /// DeviceConfigurations.
        /// </summary>
        Task<Device> ReadConfiguration(IDeviceConfiguration configuration);
        /// <summary>
        /// Returns a communication bound to the given channel; the images and channelName are optional.
        /// </summary>
        IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel, Bitmap onlineImage = null, Bitmap offlineImage = null, string channelName = "");
        CommunicationChannel GetChannel(IDeviceCommunication communication);
        string GetChannelName(IDeviceCommunication communication);
        /// <summary>
        /// Receives the whole set of communications, not only this one.
        /// </summary>
        void RefreshConfigurations(IEnumerable<ICommunication> communications);
        void CleanUp();
    }
}
