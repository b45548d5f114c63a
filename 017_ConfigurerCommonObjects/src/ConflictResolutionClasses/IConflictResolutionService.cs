/*
 * Carries out one conflict resolution asynchronously when Resolve is awaited.
 */
using System.Threading.Tasks;

namespace Configurer.CommonObjects.ConflictResolutionClasses
{
    public interface IConflictResolutionService
    {
        Task Resolve();
    }
}
