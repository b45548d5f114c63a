/*
 * Offers the device configurations of the other loaded communication plugins as an offline
 * channel, so a device can be created from a stored configuration without a connection. MEF
 * supplies the ICommunication exports. InitializeByCommunications indexes them by Title and builds
 * the shared view models and the presenter that fills them, and RefreshConfigurations repeats that
 * step. The user's pick in OfflineViewModel drives CanSearchDevice and FindDeviceAsync, which asks
 * the owning plugin to read the chosen configuration. Scanning, channel lookup and direct reads
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using OfflineCommunication.InfrastructureLayer.Adapters.Presenters;
using OfflineCommunication.InfrastructureLayer.Adapters.ViewModels;
using OfflineCommunication.InfrastructureLayer.Details.Views;
using FenleLix.Localization.Properties;

namespace OfflineCommunication
{
    [Export(typeof(IOfflineCommunication))]
    public class MainOfflineCommunication : IOfflineCommunication
    {
        private IReadOnlyDictionary<string, ICommunication> _fileCommunications;
        private IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> _configurations;

        private OfflineViewModel _offlineViewModel;
        private OfflineViewPresenter _offlineViewPresenter;


        /// <summary>
        /// Both flags follow the same state: a configuration is ready to add once the picker has
        /// set SelectedConfigurationToAdd.
        /// </summary>
        public bool CanSearchDevice => _offlineViewModel.SelectedConfigurationToAdd != null;
        public bool CanReplaceCommunication => _offlineViewModel.SelectedConfigurationToAdd != null;

        /// <summary>
        /// Each read builds a new channel with a fresh Guid, so two reads give different
        /// identifiers.
        /// </summary>
        public IEnumerable<CommunicationChannel> Channels =>
            new[] { new CommunicationChannel(Resources.OfflineChannel, Guid.NewGuid(), 0xFF) };
        public string Title => string.Empty;
        public bool Visible => true;
        public string ProtocolName => string.Empty;
        public ContentControl ScanContentControl => null;
        public ContentControl PortContentControl => null;
        public ContentControl FindDeviceContentControl => null;
        /// <summary>
        /// Each read creates a new view bound to the current view model. A view created before a
        /// refresh keeps the earlier view model.
        /// </summary>
        public ContentControl CommonProtocolView => new CommonView { DataContext = _offlineViewModel };

        public ContentControl ReplaceCommunicationView => null;
        public bool IsNetworkScanAvailable => false;
        public bool IsNetworkFindAvailable => false;
        public List<Type> KnownTypes => new List<Type>();

        /// <summary>
        /// Flattens every protocol's list into one new list on each read, without any per-protocol
        /// grouping.
        /// </summary>
        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations => _configurations.Values
            .SelectMany(conf => conf)
            .ToList();

        [ImportingConstructor]
        public MainOfflineCommunication([ImportMany] IEnumerable<ICommunication> communications)
        {
            InitializeByCommunications(communications);
        }

        private void InitializeByCommunications(IEnumerable<ICommunication> communications)
        {
            // Skips the auto detection protocol, protocols without configurations and this one
            // (the host's list holds it). Grouping by Title first keeps ToDictionary from throwing
            // on duplicate titles.
            _fileCommunications = new ReadOnlyDictionary<string, ICommunication>(communications
                .Where(com => com != this && com.ProtocolName != "Auto Detection Protocol"
                              && com.DeviceConfigurations.Any())
                .GroupBy(com => com.Title)
                .Select(com => com.First())
                .ToDictionary(com => com.Title, com => com));

            // The keys are the same Titles as in _fileCommunications, so a protocol key found here
            // also finds its owning plugin there. DeviceConfigurations is read again at this
            // point.
            _configurations = new ReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>>(_fileCommunications.Values
                .ToDictionary(
                    com => com.Title,
                    com => com.DeviceConfigurations));

            var offlineVersionsModel = DeviceConfigurationVersionsViewModel.Create();
            _offlineViewModel = OfflineViewModel.Create(offlineVersionsModel);
            _offlineViewPresenter = new OfflineViewPresenter(_configurations, _offlineViewModel, offlineVersionsModel);
        }

        #region IOfflineCommunication Implementation

        public Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds an offline communication from the given communication's services, protocol name
        /// and version, together with the two images.
        /// </summary>
        public IDeviceCommunication UpdateCommunication(IDeviceCommunication configuration, CommunicationChannel channel, Bitmap onlineImage = null, Bitmap offlineImage = null, string channelName = "")
        {
            return new DeviceOfflineCommunication(new ReadOnlyDictionary<string, IDeviceService>(configuration.GetServices()), onlineImage, offlineImage, configuration.ProtocolName, configuration.Version);
        }

        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            throw new NotSupportedException();
        }

        public string GetChannelName(IDeviceCommunication communication)
        {
            throw new NotSupportedException();
        }

        public Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// SelectedConfigurationToAdd must be set, as CanSearchDevice reports. Its Protocol must
        /// also be a Title key, or the lookup throws KeyNotFoundException.
        /// </summary>
        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
        {
            // in order to make "device" with selected public configuration
            var dev = await _fileCommunications[_offlineViewModel.SelectedConfigurationToAdd.Protocol]
                    .ReadConfiguration(_offlineViewModel.SelectedConfigurationToAdd.Configuration);

            return dev;
        }

        /// <summary>
        /// Replaces the lookups, view models and presenter with new instances. Objects that still
        /// hold the old view models see no later changes.
        /// </summary>
        public void RefreshConfigurations(IEnumerable<ICommunication> communications)
        {
            InitializeByCommunications(communications);
        }

        public void CleanUp()
        {
            _offlineViewPresenter.CleanUp();
        }

        #endregion
    }
}
