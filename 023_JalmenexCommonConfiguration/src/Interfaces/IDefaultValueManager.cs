/*
 * Contract for turning a type name into a value object.
 */
namespace Jalmenex.CommonConfiguration.Interfaces
{
    public interface IDefaultValueManager
    {
        object TypeNameToValue(string name);
    }
}
