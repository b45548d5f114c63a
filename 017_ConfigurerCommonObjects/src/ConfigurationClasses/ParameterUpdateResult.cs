/*
 * Gives the result of updating a parameter: success, or a value out of range.
 */
namespace Configurer.CommonObjects.ConfigurationClasses
{
    public enum ParameterUpdateResult
    {
        Success,
        OutOfRange
    }
}
