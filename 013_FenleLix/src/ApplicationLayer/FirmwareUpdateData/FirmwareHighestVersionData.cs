/*
 * IFirmwareUpdateData implementation that carries no data; only its type sets it apart.
 */
namespace FenleLix.ApplicationLayer.FirmwareUpdateData
{
    public class FirmwareHighestVersionData : IFirmwareUpdateData
    {
        public FirmwareHighestVersionData()
        {
        }
    }
}
