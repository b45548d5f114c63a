using System;
using System.Threading;
using System.Threading.Tasks;
using CommunicationsUiControls.ViewModels;
using FileConfigurationCommunication.ApplicationLayer.Interfaces;
using Jalmenex.CommonConfiguration;
using Jalmenex.Common.Tools.Logging;

namespace FileConfigurationCommunication.InfrastructureLayer.Services
{
	/// <summary>
	/// 	Благодаря этому подход к загрузке конфигурации устройства, можно использовать и по ГОСТУ и по МЭК, т.к. сервис загрузки
	/// 	вынесен вне
	/// </summary>
	internal sealed class LoadDeviceConfigurationService : ILoadDeviceConfiguration
	{
		/// <summary>
		/// Reads the configuration file on a pool thread; any failure is logged and gives null, so
		/// callers must expect null.
		/// </summary>
		public async Task<DeviceConfiguration> LoadConfigurationAsync(DeviceConfigurationViewModel configurationViewModel,
			CancellationToken cancellationToken)
		{
			try
			{
				// The token only stops the task before it starts; a read already running is not
				// interrupted.
				return await Task.Run(() => ConfigurationReader.ReadConfiguration(configurationViewModel.ConfigurationPath),
					cancellationToken);
			}
			catch (Exception ex)
			{
				JalmenexLogging.LogErrorException(typeof(LoadDeviceConfigurationService), nameof(LoadConfigurationAsync),
					configurationViewModel.Category, ex.Message, ex);
				return null;
			}
		}
	}
}
