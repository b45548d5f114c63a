/*
 * Holds the settings for updating from a file: the chosen path, the allowed formats and the filter
 * string.
 */
using System.Collections.Generic;

namespace Configurer.CommonObjects.Services.FirmwareServices
{
    public interface IFirmwareFileUpdate
    {
        string FileFormatFilter { get; }
        IReadOnlyList<string> AllowedFileFormats { get; }
        string FilePath { get; set; }
    }
}
