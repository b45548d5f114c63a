/*
 * Supplies IDelayTimer with a cancellable millisecond delay built through a Delay extension on the
 * default task scheduler.
 */
using System.Threading.Tasks;
using System.Threading;
using ReplicationUtilite.ApplicationLayer;

namespace ReplicationUtilite.InfrastructureLayer.Details
{
	internal sealed class DelayTimer : IDelayTimer {
		public Task Delay(int delay, CancellationToken token) {
			return TaskScheduler.Default.Delay(delay, token);
		}
	}
}
