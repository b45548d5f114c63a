/*
 * Implements ITaskDelayService with a cancellable millisecond delay through a Delay extension on
 * the default task scheduler.
 */
using ReplicationUtilite.ApplicationLayer;
using System.Threading;
using System.Threading.Tasks;

namespace ReplicationUtilite.InfrastructureLayer.Details
{
	internal class TaskDelayService : ITaskDelayService {
		public Task Delay(int ms, CancellationToken token) {
			return TaskScheduler.Default.Delay(ms, token);
		}
	}
}
