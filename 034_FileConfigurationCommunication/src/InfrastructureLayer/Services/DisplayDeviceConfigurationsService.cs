/*
 * Shows one entry per configuration name by adding, on the UI thread, the last configuration with
 * each name to DisplayedDeviceConfigs. Errors are logged and swallowed.
 */
using System;
using System.Linq;
using System.Windows;
using CommonFileConfigurationCommunication.ViewModels;
using CommunicationsUiControls.ViewModels;
using DevExpress.Xpf.CodeView;
using Jalmenex.Common.Tools.Logging;

namespace FileConfigurationCommunication.InfrastructureLayer.Services
{
	internal class DisplayDeviceConfigurationsService
	{
		public void DisplayConfigurations(CommonProtocolViewModel commonProtocolViewModel)
		{
			try
			{
				var configsGroups = commonProtocolViewModel.DeviceConfigs.GroupBy(config => config.Name);
				// For [A v1, B v1, A v2] this yields [A v2, B v1]. Groups keep first-appearance
				// order, and "latest" simply means last in the list.
				var onlyLatestVersionsConfigs =
					configsGroups.Select(group => commonProtocolViewModel.DeviceConfigs.Last(config => config.Name == group.Key))
						.ToList();

				Application.Current.Dispatcher.Invoke(() =>
				{
					commonProtocolViewModel.DisplayedDeviceConfigs.AddRange(onlyLatestVersionsConfigs);
				});
			}
			catch (Exception ex)
			{
				JalmenexLogging.LogErrorException(typeof(DisplayDeviceConfigurationsService), nameof(DisplayConfigurations), string.Empty, ex);
			}
		}
	}
}
