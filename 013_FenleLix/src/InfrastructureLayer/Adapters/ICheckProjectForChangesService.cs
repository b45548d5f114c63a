/*
 * Contract for an asynchronous check of the project for changes that yields a boolean.
 */
using System.Threading.Tasks;

namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface ICheckProjectForChangesService
    {
        Task<bool> CheckProjectForChangesAsync();
    }
}
