/*
 * Holds a firmware file's title, path and checked flag, which are fixed at construction.
 */
using Configurer.CommonObjects.Services.FirmwareServices;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Firmware file on this computer.
    /// </summary>
    public class FirmwareContentFile : IFirmwareContent
    {
        public FirmwareContentFile(string title, string path, bool isChecked)
        {
            Title = title;
            Path = path;
            IsChecked = isChecked;
        }

        public string Title { get; }

        public string Path { get; }

        public bool IsChecked { get; }
    }
}
