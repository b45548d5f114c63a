/*
 * IFirmwareUpdateData implementation that carries no data at all.
 */
namespace FenleLix.ApplicationLayer.FirmwareUpdateData
{
    public class FirmwareBlankData : IFirmwareUpdateData
    {
        public FirmwareBlankData()
        {
        }
    }
}
