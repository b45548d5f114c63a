/*
 * Contract that supplies a device paste helper for a protocol name and a Clipboard object.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;

namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface IDevicePasteHelperFactory
    {
        IDevicePasteHelper GetDevicePasteHelper(string protocolName, Clipboard clipboard);
    }
}
