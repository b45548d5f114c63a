/*
 * Handles a write-program command asynchronously and takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    public interface IWriteProgramCommandProcessor
    {
        Task Handle(WriteProgramCommand command, CancellationToken token);
    }
}
