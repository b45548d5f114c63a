/*
 * Lists the formats an element's value can be shown in, such as hex, IPv4 or toggle.
 */
namespace Configurer.CommonObjects.ConfigurationClasses
{
    public enum ElementDesiredView
    {
        None,
        String,
        Decimal,
        Hex,
        Ipv4,
        Bin,
        Phone,
        FloatWithErrorCode,
        Toggle
    }
}
