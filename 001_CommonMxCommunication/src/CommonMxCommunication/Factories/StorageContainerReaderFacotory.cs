/*
 * Picks the reader for a storage container by its version. Only version 1 is known, and it
 * receives the protocol version; any other version throws a VersionException with a localized
 * message.
 */
#region

using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Strategies;

#endregion

namespace CommonMxCommunication.Factories
{
	public static class StorageContainerReaderFacotory
	{
		public static IStorageContainerReaderStrategy GetStorageContainerReader(int version, int protocolVersion)
		{
			if (version == 1)
			{
				return new StorageContainerReaderVersion1(protocolVersion);
			}

			throw new VersionException(Resources.ConfigurationProtocol_DeviceVersionNotSupportedError);
		}
	}
}
