/*
 * Immutable IFirmwareUpdateData that holds a firmware file path, stored exactly as given.
 */
namespace FenleLix.ApplicationLayer.FirmwareUpdateData
{
    public class FirmwareFilePathData : IFirmwareUpdateData
    {
        public string FilePath { get; }

        public FirmwareFilePathData(string filePath)
        {
            FilePath = filePath;
        }
    }
}
