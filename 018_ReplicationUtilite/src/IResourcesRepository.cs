using System.IO;

namespace ReplicationUtilite
{
    /// <summary>
    /// Проект, записываемый в приборы.
    /// </summary>
    public interface IResourcesRepository
    {
        string GetFirmwareVersion();

        DeviceVersion GetDeviceContainersVersion();

        /// <summary>The parameter commands, a BinaryFormatter stream of IList&lt;BaseCommunicationCommand&gt;.</summary>
        Stream GetParametersStream();

        byte[] GetUserProgramStream();

        Stream GetFirmwareStream();

        ushort GetLoaderDeviceVersion();

        ushort GetLoaderVersion();

        /// <summary>The description shown on the greeting page, as RTF.</summary>
        Stream GetAlgorithmDescription();
    }
}
