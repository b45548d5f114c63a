/*
 * Pairs a firmware version string with its description text.
 */
namespace FenleLix.FirmwareAutoUpdateModels
{
    public class VersionInfo
    {
        public string FirmwareVersion { get; set; }
        public string Description { get; set; }
    }
}
