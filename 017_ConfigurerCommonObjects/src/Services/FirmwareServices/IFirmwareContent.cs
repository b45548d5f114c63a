/*
 * One firmware choice with a title and a checked flag.
 */
namespace Configurer.CommonObjects.Services.FirmwareServices
{
    public interface IFirmwareContent
    {
        string Title { get; }
        bool IsChecked { get; }
    }
}
