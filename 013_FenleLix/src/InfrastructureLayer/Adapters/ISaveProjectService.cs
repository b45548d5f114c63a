/*
 * Contract for asynchronous Save and Save As of the project.
 */
using System.Threading.Tasks;

namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface ISaveProjectService
    {
        Task SaveProjectAsync();

        Task SaveProjectAsAsync();
    }
}
