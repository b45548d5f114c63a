/*
 * Base for a pooled link whose ownership is a one-slot semaphore: Activate takes the slot and
 * stops the idle timer, and Release starts the timer and frees the slot. When the timer elapses, a
 * derived class closes its transport and raises Closed, which the pool uses to forget the link.
 */
using System;
using System.Timers;
using System.Threading;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Timer = System.Timers.Timer;

namespace Adjustment.CommunicationManager
{
    public abstract class Connection : IConnection
    {
        protected readonly Timer CloseConnectionTimer;

        internal abstract string Name { get; }

        protected abstract void OnCloseConnectionTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs);

        /// <summary>
        /// One slot: at most one caller holds the link between Activate and Release.
        /// </summary>
        protected Semaphore Semaphore = new Semaphore(1, 1);

        protected Connection()
        {
            // The timer runs ten seconds by default; the serial and TCP constructors set it to
            // five.
            CloseConnectionTimer = new Timer(1000 * 10);
            CloseConnectionTimer.Elapsed += OnCloseConnectionTimerElapsed;
        }

        internal void Activate()
        {
            try
            {
                // If the lock is not acquired within 15 seconds, the caller gets a TimeoutException
                // and the link stays with its holder; only an exception from the wait raises
                // Corrupted.
                if (!Semaphore.WaitOne(TimeSpan.FromSeconds(15)))
                {
                    throw new TimeoutException($"Connection {Name} could not be acquired.");
                }
                CloseConnectionTimer.Stop();
            }
            catch (Exception e) when (!(e is TimeoutException))
            {
                OnCorrupted();
            }
        }

        /// <summary>
        /// Must follow a successful Activate, because releasing the one-slot semaphore while it is
        /// free throws SemaphoreFullException.
        /// </summary>
        internal void Release()
        {
            CloseConnectionTimer.Start();
            Semaphore.Release();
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
