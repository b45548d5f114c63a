/*
 * Fills an offline view with device configurations grouped under module keys and keeps a version
 * picker in step with the chosen configuration. The constructor hands the offline view model a
 * version-loading callback, subscribes to the version view model's change event, then fills the
 * displayed list. When the callback runs, versions of that configuration fill the picker; a
 * version change then picks the matching configuration to add. CleanUp removes the event
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.Interfaces;
using DevExpress.Xpf.CodeView;
using OfflineCommunication.InfrastructureLayer.Adapters.ViewModels;
using CommunicationsUiControls.ViewModels;
using Jalmenex.UI.Framework.ViewModels;

namespace OfflineCommunication.InfrastructureLayer.Adapters.Presenters
{
    public class OfflineViewPresenter
    {
        private readonly IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> _configurations;
        private readonly OfflineViewModel _offlineViewModel;
        private readonly DeviceConfigurationVersionsViewModel _deviceConfigurationVersionsViewModel;

        public OfflineViewPresenter(IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> configurations, OfflineViewModel offlineViewModel, DeviceConfigurationVersionsViewModel deviceConfigurationVersionsViewModel)
        {
            _configurations = configurations;

            _offlineViewModel = offlineViewModel ?? throw new ArgumentNullException(nameof(offlineViewModel));
            _offlineViewModel.LoadVersionsForConfigurationHandler = LoadVersionsForConfiguration;

            _deviceConfigurationVersionsViewModel = deviceConfigurationVersionsViewModel ?? throw new ArgumentNullException(nameof(deviceConfigurationVersionsViewModel));
            _deviceConfigurationVersionsViewModel.ValueChanged += OnSelectedConfigurationConfigurationVersionChanged;

            // Runs after both handlers are wired, so the view model is fully connected before the
            // list is filled.
            LoadAllConfigurations();
        }

        private void LoadAllConfigurations()
        {
            var loadedConfigurations = new List<DeviceConfigurationViewModel>();
            // Entries under a null or empty key are skipped, so their configurations are never
            // displayed.
            foreach (var moduleName in _configurations.Keys.Where(key => !string.IsNullOrEmpty(key)))
            {
                loadedConfigurations.AddRange(ConfigurationsManager.SelectConfigs(moduleName, _configurations));
            }
            
            // Clearing first makes the list hold only this load's results.
            _offlineViewModel.DisplayedDeviceConfigs.Clear();
            _offlineViewModel.DisplayedDeviceConfigs.AddRange(loadedConfigurations);
        }

        private void LoadVersionsForConfiguration(DeviceConfigurationViewModel selectedConfiguration)
        {
            var selectedConfigurationDisplayedName = GetDisplayedConfigurationName(selectedConfiguration.Name);
            var versions = new List<string>();
            // Unlike the displayed list, this scans every entry including empty keys, so versions
            // may come from configurations that are not shown.
            foreach (var configuration in _configurations)
            {
                versions.AddRange(configuration.Value.Where(conf => string.Equals(selectedConfigurationDisplayedName, GetDisplayedConfigurationName(conf.Name), StringComparison.InvariantCulture)).Select(conf => conf.Version));
            }

            // Versions are collected in dictionary and list order, then reversed, so the last one
            // found comes first: lists [1.0, 1.1] give [1.1, 1.0] and 1.1 is preselected.
            versions.Reverse();
            _deviceConfigurationVersionsViewModel.PossibleValues = versions.Select(version => new ComboBoxValues(version, version)).ToList();

            var newSelectedValue = _deviceConfigurationVersionsViewModel.PossibleValues.FirstOrDefault();
            // With no versions the picker list becomes empty but the previous selection is kept.
            _deviceConfigurationVersionsViewModel.SelectedValue = newSelectedValue ?? _deviceConfigurationVersionsViewModel.SelectedValue;
        }

        private void OnSelectedConfigurationConfigurationVersionChanged(object sender, EventArgs e)
        {
            // The event's sender is expected to be the version string itself; any other type makes
            // this cast throw.
            var selectedConfigurationVersion = (string)sender;
            var selectedConfigurationName = GetDisplayedConfigurationName(_offlineViewModel.SelectedConfiguration.Name);

            foreach (var configuration in _configurations)
            {
                // Like the version list, this compares the displayed name and the exact version.
                // The first hit across the dictionary is taken.
                var matchingConfiguration = configuration.Value.FirstOrDefault(conf => string.Equals(selectedConfigurationName, GetDisplayedConfigurationName(conf.Name), StringComparison.InvariantCulture) && string.Equals(selectedConfigurationVersion, conf.Version, StringComparison.InvariantCulture));
                if (matchingConfiguration == null)
                {
                    continue;
                }

                // The dictionary key is passed along with the match so the new view model knows
                // which group it came from.
                _offlineViewModel.SelectedConfigurationToAdd = new DeviceConfigurationViewModel(matchingConfiguration, configuration.Key, matchingConfiguration.Bundle.ToString());

                break;
            }
        }

        private static string GetDisplayedConfigurationName(string configurationName)
        {
            // Names containing ')' are cut to the text before the first space, so "Pump (2)"
            // compares as "Pump", while "Pump A" stays whole.
            return configurationName.Contains(')') ? configurationName.Split(' ').FirstOrDefault() : configurationName;
        }

        public void CleanUp()
        {
            // Without this the version view model would keep the presenter alive and keep calling
            // it after the view is gone.
            _deviceConfigurationVersionsViewModel.ValueChanged -= OnSelectedConfigurationConfigurationVersionChanged;
        }
    }
}
