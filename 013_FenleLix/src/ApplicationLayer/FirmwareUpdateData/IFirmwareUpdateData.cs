/*
 * Empty marker interface implemented by the firmware update data classes, which differ only by
 * type and fields.
 */
namespace FenleLix.ApplicationLayer.FirmwareUpdateData
{
    public interface IFirmwareUpdateData
    {
    }
}
