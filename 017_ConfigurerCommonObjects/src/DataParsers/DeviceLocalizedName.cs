/*
 * One parsed row: a device name and its localized name.
 */
namespace Configurer.CommonObjects.DataParsers
{
    public class DeviceLocalizedName
    {
        public string Name { get; set; }
        public string LocalizedName { get; set; }
    }
}
