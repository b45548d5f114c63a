/*
 * Contract wrapping a single untyped model value that can be read and replaced.
 */
namespace WatchCommonAccessLibrary
{
    public interface IValue
    {
        object ModelValue { get; set; }
    }
}
