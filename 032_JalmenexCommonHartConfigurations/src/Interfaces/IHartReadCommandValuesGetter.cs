/*
 * Pulls one parameter's value out of a shared buffer that a response parser has filled.
 */
using Jalmenex.CommonConfiguration.Communications;

namespace Jalmenex.Common.HartConfigurations.Interfaces
{
    public interface IHartReadCommandValuesGetter
    {
        object GetValue(HartParameter readParameter, ISharedBuffer sharedBuffer);
    }
}
