/*
 * A copied item that reports its value, its parent catalogue, its id, its communication id and its
 * additional id.
 */
using Configurer.CommonObjects.ConfigurationClasses;

namespace Configurer.CommonObjects.Interfaces
{
    public interface IClipboardItem
    {
        object GetValue();
        ParameterCatalogue GetParent();
        object GetId();
        object GetCommunicationId();
        object GetAdditionalId();
    }
}
