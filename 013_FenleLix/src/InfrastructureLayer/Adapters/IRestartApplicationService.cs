/*
 * Contract for an asynchronous restart of the application.
 */
using System.Threading.Tasks;

namespace FenleLix.InfrastructureLayer.Adapters
{
    public interface IRestartApplicationService
    {
        Task Restart();
    }
}
