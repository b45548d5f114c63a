using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using Expressions;

namespace ReplicationUtilite.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Проект из ресурсов (external.resources), under the key names of Expressions.Constants.
    /// </summary>
    internal sealed class ResourcesRepository : IResourcesRepository
    {
        private readonly ResourceManager _resourceManager;

        public ResourcesRepository(ResourceManager resourceManager)
        {
            if (resourceManager == null)
                throw new ArgumentNullException(nameof(resourceManager));
            _resourceManager = resourceManager;
        }

        public string GetFirmwareVersion()
        {
            return _resourceManager.GetString(Constants.FirmwareVersionName, CultureInfo.InvariantCulture);
        }

        public DeviceVersion GetDeviceContainersVersion()
        {
            var value = _resourceManager.GetObject(Constants.ContainersVersion, CultureInfo.InvariantCulture);
            return value == null ? DeviceVersion.Default : (DeviceVersion) Enum.Parse(typeof(DeviceVersion), value.ToString());
        }

        public Stream GetParametersStream()
        {
            return new MemoryStream(GetBytes(Constants.ParametersResourceName));
        }

        public byte[] GetUserProgramStream()
        {
            return GetBytes(Constants.FramesStreamResourceName);
        }

        public Stream GetFirmwareStream()
        {
            return new MemoryStream(GetBytes(Constants.FirmwareStreamResourceName));
        }

        public ushort GetLoaderDeviceVersion()
        {
            return Convert.ToUInt16(_resourceManager.GetObject(Constants.LoaderDeviceVersionName, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public ushort GetLoaderVersion()
        {
            return Convert.ToUInt16(_resourceManager.GetObject(Constants.LoaderVersionName, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public Stream GetAlgorithmDescription()
        {
            return new MemoryStream(Encoding.ASCII.GetBytes(_resourceManager.GetString(Constants.AlgorithmDescriptionResourceName, CultureInfo.InvariantCulture) ?? string.Empty));
        }

        private byte[] GetBytes(string name)
        {
            return (byte[]) _resourceManager.GetObject(name, CultureInfo.InvariantCulture) ?? new byte[0];
        }
    }
}
