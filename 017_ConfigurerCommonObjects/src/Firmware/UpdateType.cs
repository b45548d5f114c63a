/*
 * Lists how a firmware update picks its image: from a file, by selection, or the highest version.
 */
namespace Configurer.CommonObjects.Firmware
{
    public enum UpdateType
    {
        FromFile,
        BySelection,
        ToHighestVersion
    }
}
