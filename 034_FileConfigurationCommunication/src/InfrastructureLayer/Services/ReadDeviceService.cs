/*
 * Reads current values from a device. One method reads readable parameters, and the other reads
 * readable attributes gathered from all parameters. Both go through the device's
 * DeviceCommunication and return its ReadWriteResult, whose failure lists the caller inspects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;

namespace FileConfigurationCommunication.InfrastructureLayer.Services
{
	/// <summary>
	/// 	Сервис для чтения устройств.
	/// </summary>
	internal class ReadDeviceService
	{
		public async Task<ReadWriteResult> ReadParameters(Device device)
		{
			// Only parameters that are readable and have communication parameters are requested;
			// the rest are left untouched.
			return await device.DeviceCommunication.UpdateParameters(device.AllDeviceParameters.Where(par =>
				(par.AccessRights == AccessRights.Read || par.AccessRights == AccessRights.ReadWrite) &&
				par.CommunicationParameters != null));
		}

		public async Task<ReadWriteResult> ReadAttributes(Device device)
		{
			// Parameters with null Attributes are skipped, as the lookup below also filters out
			// null lists.
			var attributes = SelectAttributesFromDevice(device).ToList();
			// Keeps only the attributes that can be read from the device: those with communication
			// parameters and Read or ReadWrite access.
			var readableAttributes = SelectReadableAttributes(attributes);
			var attributesFromDevice = await ReadAttributesFromDevice(device, readableAttributes.ToList());
			return attributesFromDevice;
		}

		private static IEnumerable<Attribute> SelectAttributesFromDevice(Device device)
		{
			var attributes = new List<Attribute>();
			foreach (var parameter in device.AllDeviceParameters)
			{
				attributes.AddRange(parameter.Attributes ?? Enumerable.Empty<Attribute>());
			}
			return attributes;
		}

		private static IEnumerable<Attribute> SelectReadableAttributes(IEnumerable<Attribute> attributes) =>
			attributes
				.Where(att => att.CommunicationParameters != null &&
							(att.AccessRights == AccessRights.ReadWrite || att.AccessRights == AccessRights.Read));

		private static async Task<ReadWriteResult> ReadAttributesFromDevice(Device device,
			IReadOnlyList<Attribute> readableAttributes)
		{
			var attributesFromDevice = new ReadWriteResult(new List<Attribute>(), string.Empty);
			// With nothing readable, an empty result is returned and the device is not contacted,
			// so the caller's failure check sees no failures.
			if (!readableAttributes.Any())
			{
				return attributesFromDevice;
			}

			// Along with the attributes, the communication layer gets the parameters that own at
			// least one attribute with communication parameters.
			var parametersWithAttributes = device.AllDeviceParameters
				.Where(parameter => parameter.Attributes != null)
				.Where(parameter => parameter.Attributes.Any(attribute => attribute.CommunicationParameters != null))
				.ToList();
			attributesFromDevice = await device.DeviceCommunication.UpdateAttributes(readableAttributes,
				parametersWithAttributes);
			return attributesFromDevice;
		}
	}
}
