using System;
using System.Timers;
using System.Threading;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Timer = System.Timers.Timer;

namespace Adjustment.CommunicationManager
{
    /// <summary>
    /// Holds a one-caller lock and an idle timer that closes the transport once the link has been
    /// released and not reactivated.
    /// </summary>
    public abstract class Connection : IConnection
    {
        protected readonly Timer CloseConnectionTimer;

        internal abstract string Name { get; }

        protected abstract void OnCloseConnectionTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs);

        protected Semaphore Semaphore = new Semaphore(1, 1);

        protected Connection()
        {
            // Default interval of 10 s; both subclasses set 5 s.
            CloseConnectionTimer = new Timer(1000 * 10);
            CloseConnectionTimer.Elapsed += OnCloseConnectionTimerElapsed;
        }

        internal void Activate()
        {
            try
            {
                // The wait result is ignored, so after 15 seconds the caller proceeds without
                // holding the lock; only an exception from the wait raises Corrupted.
                Semaphore.WaitOne(TimeSpan.FromSeconds(15));
                CloseConnectionTimer.Stop();
            }
            catch (Exception)
            {
                OnCorrupted();
            }
        }

        internal void Release()
        {
            Semaphore.Release();
            CloseConnectionTimer.Start();
        }

        internal event EventHandler Closed;

        protected virtual void OnClosed()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }


        internal event EventHandler Corrupted;

        protected virtual void OnCorrupted()
        {
            Corrupted?.Invoke(this, EventArgs.Empty);
        }
    }
}
