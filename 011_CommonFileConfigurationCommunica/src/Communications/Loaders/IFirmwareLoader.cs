/*
 * Loader that can also update device firmware from a file, optionally reporting integer progress.
 */
using System;
using System.Threading.Tasks;

namespace CommonFileConfigurationCommunication.Communications.Loaders
{
    public interface IFirmwareLoader
        :ILoader
    {
        Task<bool> UpdateFirmware(string filePath, IProgress<int> progress = null);
    }
}
