/*
 * Lists the outcomes of a firmware download, including already installed and no connection.
 */
namespace Configurer.CommonObjects.Firmware
{
    public enum DownloadResult
    {
        Success,
        Error,
        AlreadyInstalled,
        NoConnection
    }
}
