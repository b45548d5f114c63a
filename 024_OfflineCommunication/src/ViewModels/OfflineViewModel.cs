/*
 * Presents the device configurations loaded from a dictionary keyed by protocol name and resolves
 * which one to add. UpdateConfigurations flattens the dictionary through
 * ConfigurationsManager.GetConfigs into the displayed list and keeps the whole dictionary in
 * _configurations. Selecting a configuration either uses it directly or, for versioned protocols,
 * fills DeviceVersions with every matching version. Picking a version then raises ValueChanged,
 * whose handler searches _configurations again to set SelectedConfigurationToAdd. Only the
 * dictionary constructor creates DisplayedDeviceConfigs and DeviceVersions, which
 * RefreshConfigurations and the versioned selection path rely on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunicationsUiControls.ViewModels;
using Configurer.CommonObjects.Interfaces;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.CodeView;
using OfflineCommunication.Classes;
using FenleLix.Brand.Properties;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;

namespace OfflineCommunication.ViewModels
{
	[POCOViewModel]
	public class OfflineViewModel
	{
		/// <summary>
		/// The full dictionary from the last update; version lookups scan every key in it,
		/// including keys left out of the displayed list.
		/// </summary>
		private IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> _configurations;
		private IEnumerable<DeviceConfigurationViewModel> _configurationViewModels;
		private DeviceConfigurationViewModel _selectedConfiguration;
		private bool _isDeviceVersionVisible;

		public virtual ObservableCollection<DeviceConfigurationViewModel> DisplayedDeviceConfigs { get; set; }

		/// <summary>
		/// Holds the configuration to add: the selection itself when unversioned, otherwise the
		/// match for the chosen version.
		/// </summary>
		public DeviceConfigurationViewModel SelectedConfigurationToAdd { get; set; }

		public virtual DeviceConfigurationViewModel SelectedConfiguration
		{
			get { return _selectedConfiguration; }
			set
			{
				_selectedConfiguration = value;

				// Null stops here, leaving IsDeviceVersionVisible and SelectedConfigurationToAdd
				// as they were and raising no notification.
				if (_selectedConfiguration == null)
				{
					return;
				}

				if (ProtocolChecker.IsVersioned(_selectedConfiguration))
				{
					IsDeviceVersionVisible = true;
					// LoadVersions sets SelectedConfigurationToAdd indirectly, through the
					// ValueChanged event of DeviceVersions.
					LoadVersions();
				}
				else
				{
					IsDeviceVersionVisible = false;
					SelectedConfigurationToAdd = _selectedConfiguration;
				}

				this.RaisePropertyChanged(vm => vm.SelectedConfiguration);
			}
		}

		public TitledComboBoxViewModel DeviceVersions { get; set; }

		public virtual List<string> Versions { get; set; }

		public System.Windows.Visibility IsProtocolVisible { get { return System.Windows.Visibility.Collapsed; } }

		public virtual IEnumerable<string> Protocols { get; set; }

		public bool IsDeviceVersionVisible
		{
			get { return _isDeviceVersionVisible; }
			set
			{
				_isDeviceVersionVisible = value;
				this.RaisePropertyChanged(vm => vm.IsDeviceVersionVisible);
			}
		}

		public OfflineViewModel()
		{

		}

		public OfflineViewModel(IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> configurations)
		{
			UpdateConfigurations(configurations);
			IsDeviceVersionVisible = false;
			// UpdateConfigurations must run first, since it fills _configurationViewModels used
			// here.
			DisplayedDeviceConfigs = new ObservableCollection<DeviceConfigurationViewModel>(_configurationViewModels);
			DeviceVersions = ViewModelSource.Create(() => new TitledComboBoxViewModel(FenleLix.Localization.Properties.Resources.VersionTxt, new List<ComboBoxValues>()));
			DeviceVersions.ValueChanged += DeviceVersions_ValueChanged;
		}

		private void DeviceVersions_ValueChanged(object sender, EventArgs e)
		{
			// The chosen version arrives as the sender, cast to string.
			var selectedConfigurationVersion = (string)sender;
			// Matching compares display name and version exactly, so the first configuration across
			// protocols with that display name and version wins.
			var selectedConfigurationName = GetDisplayedConfigurationName(_selectedConfiguration.Name);
			foreach (var configurationContainer in _configurations)
			{
				var type = configurationContainer.Value.FirstOrDefault(conf => string.Equals(selectedConfigurationName, GetDisplayedConfigurationName(conf.Name), StringComparison.InvariantCulture)
																			  && string.Equals(conf.Version, selectedConfigurationVersion, StringComparison.InvariantCulture));

				// With no match in any protocol, SelectedConfigurationToAdd keeps its previous
				// value.
				if (type != null)
				{
					this.SelectedConfigurationToAdd = new DeviceConfigurationViewModel(type, configurationContainer.Key, type.Bundle.ToString());
					return;
				}
			}
		}

		private void LoadVersions()
		{
			var selectedConfigurationDisplayedName = GetDisplayedConfigurationName(_selectedConfiguration.Name);
			var versions = new List<string>();

			foreach (var configurationContainer in _configurations)
			{
				// Versions are gathered from all protocols, so the same version string can appear
				// more than once.
				versions.AddRange(configurationContainer.Value
					.Where(conf => string.Equals(selectedConfigurationDisplayedName, GetDisplayedConfigurationName(conf.Name), StringComparison.InvariantCulture))
					.Select(conf => conf.Version));
			}

			// Reversing puts the last-collected version first, so it is selected by default:
			// collected "1", "2", "3" become "3", "2", "1" and "3" is chosen.
			versions.Reverse();
			this.DeviceVersions.PossibleValues = versions.Select(version => new ComboBoxValues(version, version)).ToList();
			var enumValue = this.DeviceVersions.PossibleValues.FirstOrDefault();
			// Setting SelectedValue raises ValueChanged, which sets SelectedConfigurationToAdd for
			// the first version. With no versions the old value is reassigned.
			this.DeviceVersions.SelectedValue = enumValue ?? this.DeviceVersions.SelectedValue;
		}

		public void RefreshConfigurations(IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> configurations)
		{
			DisplayedDeviceConfigs.Clear();
			UpdateConfigurations(configurations);

			DisplayedDeviceConfigs.AddRange(_configurationViewModels);
		}

		private void UpdateConfigurations(IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> configurations)
		{
			_configurations = configurations;
			var configurationViewModels = new List<DeviceConfigurationViewModel>();

			// Keys equal to MxProtocolName, null or empty are not displayed, though Protocols
			// below still lists every key.
			foreach (var key in configurations.Keys.Where(key => key != FenleLix.Brand.Properties.Resources.MxProtocolName && !string.IsNullOrEmpty(key)))
			{
				configurationViewModels.AddRange(ConfigurationsManager.GetConfigs(key, configurations));
			}

			_configurationViewModels = configurationViewModels;

			Protocols = new List<string>(configurations.Keys);
		}

		/// <summary>
		/// Cuts a name containing ')' at its first space: "ABC (v2)" gives "ABC", while "ABC" stays
		/// whole; a name with ')' but no space is returned unchanged.
		/// </summary>
		private static string GetDisplayedConfigurationName(string configurationName)
		{
			return (configurationName.Contains(')') ? configurationName.Split(' ').FirstOrDefault() : configurationName);
		}
	}
}
