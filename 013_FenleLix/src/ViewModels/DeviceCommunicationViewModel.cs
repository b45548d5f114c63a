/*
 * Prepares a device's communication parameters for display and export. The constructor builds a
 * table of the parameters that carry communication settings, are accessible and are
 * catalog-visible. It also builds a list of name/value pairs from parameters with a communication
 * option, followed by the protocol service's own entries. SaveCommunications serializes both,
 * together with the device name, into a file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using FenleLix.Classes;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using BrandResources = FenleLix.Brand.Properties.Resources;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools;
using Jalmenex.Common.Tools.Extensions;

namespace FenleLix.ViewModels
{
	[POCOViewModel]
	public class DeviceCommunicationViewModel
	{
		private readonly List<Tuple<string, string>> _deviceProtocolInformation;
		private IServiceContainer _serviceContainer;

		public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));
		public virtual ISaveFileDialogService SaveFileDialogService => ServiceContainer.GetService<ISaveFileDialogService>();
		public INotificationService NotificationService { get; private set; }

		public string DeviceName { get; }
		public DataTable ParamatersCommunications { get; }

		public IReadOnlyList<Tuple<string, string>> DeviceProtocolInformation => _deviceProtocolInformation;

		public void SaveCommunications()
		{
			try
			{
				var serializer = new DeviceCommunicationSerializer(
					DeviceName, DeviceProtocolInformation, ParamatersCommunications);

				// ':' is added to the invalid characters, and each of these characters in the
				// device name becomes a space in the suggested file name.
				var list = Path.GetInvalidPathChars().ToList();
				list.Add(':');
				SaveFileDialogService.DefaultFileName = Resources.DeviceCommunicationDefaultFileName + " " + DeviceName.ReplaceAll(list.ToArray(), " ");
				SaveFileDialogService.Filter = serializer.Filter;

				// Nothing is written when the dialog is cancelled; any exception in building,
				// naming or writing shows a file-save error notification instead.
				if (SaveFileDialogService.ShowDialog())
					File.WriteAllBytes(Path.Combine(SaveFileDialogService.File.DirectoryName, SaveFileDialogService.File.Name),
						serializer.Serialize());
			}
			catch (Exception)
			{
				NotificationService.CreateCustomNotification(new NotificationViewModel(
					Resources.ApplicationUnknownError, string.Format(Resources.NotificationFileSaveError, BrandResources.AppTitleMessage), false))
					.ShowAsync();
			}
		}

		public DeviceCommunicationViewModel(Device device, INotificationService notificationService)
		{
			NotificationService = notificationService;

			var protocolService = device.DeviceCommunication.GetService<IProtocolInfoService>();

			// Without a protocol info service the table cannot be built, so construction fails
			// with ArgumentException.
			if (protocolService == null) throw new ArgumentException(nameof(protocolService));

			ParamatersCommunications = protocolService.CreateCommunicationTable(
				device.AllDeviceParameters.Where(par => par.CommunicationParameters != null && par.AccessRights != AccessRights.None && par.IsCatalogVisible()));
			DeviceName = device.DeviceName + @" " + device.DeviceCommunication.AdditionalInfo;
			_deviceProtocolInformation = new List<Tuple<string, string>>();
			// Parameter values are turned into display strings; the protocol service's entries are
			// appended after them.
			_deviceProtocolInformation.AddRange(device.AllDeviceParameters.Where(par => par.Options.OfType<CommunicationOption>().Any())
				.Select(par => new Tuple<string, string>(par.Name, FenleLix.InfrastructureLayer.Adapters.DesiredViewParameterValue.ParameterValueToString(par))));
			_deviceProtocolInformation.AddRange(protocolService.ProtocolInformation);
		}
	}
}
