using System.Threading;
using System.Threading.Tasks;

namespace ReplicationUtilite.ApplicationLayer
{
    public interface IDelayTimer
    {
        Task Delay(int delay, CancellationToken token);
    }
}
