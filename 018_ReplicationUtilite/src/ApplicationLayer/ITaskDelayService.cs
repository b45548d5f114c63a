using System.Threading;
using System.Threading.Tasks;

namespace ReplicationUtilite.ApplicationLayer
{
    public interface ITaskDelayService
    {
        Task Delay(int ms, CancellationToken token);
    }
}
