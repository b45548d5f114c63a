/*
 * Common type of the per-command buffers, where Reset in each shown buffer clears its IsValid
 * flag.
 */
namespace Jalmenex.Common.HartConfigurations.Interfaces
{
    public interface ISharedBuffer
    {
        void Reset();
    }
}
