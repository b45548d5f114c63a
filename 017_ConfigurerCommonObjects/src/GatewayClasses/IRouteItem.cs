/*
 * Represents one editable routing value with its error text, hex form and data template. It raises
 * PropertyChanged so bound views update.
 */
using System.ComponentModel;

namespace Configurer.CommonObjects.GatewayClasses
{
    public interface IRouteItem
    {
        string Value { get; set; }
        string Error { get; }

        string ToHexString();
        string DataTemplate { get; set; }
        event PropertyChangedEventHandler PropertyChanged;
    }
}
