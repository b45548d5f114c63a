/*
 * One sniffer note value with its hex form and display template.
 */
namespace Configurer.CommonObjects.GatewayClasses
{
    public interface ISnifferNoteItem
    {
        string Value { get; set; }
        string ToHexString();
        string DataTemplate { get; set; }
    }
}
