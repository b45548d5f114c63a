/*
 * Holds the reply-or-timeout handshake that the HART communications share. SetupMaster attaches
 * ReceiveValueHandle to the master's Receive event, and ReleaseMaster detaches it. A reply or the
 * 5-second timer stores the outcome in CommandResult and then releases Signal, with null in
 * CommandResult meaning a timeout.
 */
using System.Runtime.Serialization;
using System.Threading;
using Communication.HartLite;
using Timer = System.Timers.Timer;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public abstract class HartCommunicationBase
    {
        #region Fields
        
        /// <summary>
        /// Holds the last reply, or null after a timeout. It is assigned before Signal is released,
        /// so it is already in place when a wait on Signal returns.
        /// </summary>
        protected CommandResult CommandResult;
        /// <summary>
        /// Starts with no count and a maximum of one, so each release lets a single wait proceed.
        /// </summary>
        protected SemaphoreSlim Signal = new SemaphoreSlim(0, 1);
        #endregion Fields

		protected Timer TimeoutTimer { get; set; }
        
        #region Methods
        
        protected void SetTimeoutTimer()
        {
			// AutoReset true makes the timer fire every 5000 ms until it is stopped. Both handlers
			// stop it.
			TimeoutTimer = new Timer(5000) {AutoReset = true};
            TimeoutTimer.Elapsed += OnTimedEvent;
        }
        
        protected void SetupMaster(HartCommunicationLite master)
        {
            // The 10-byte preamble stays set on the master object even after ReleaseMaster.
            master.PreambleLength = 10;
            master.Receive += ReceiveValueHandle;
        }

        protected void ReleaseMaster(HartCommunicationLite master)
        {
            // Pair this with every SetupMaster call. Otherwise this instance stays subscribed and
            // keeps receiving replies to later commands.
            master.Receive -= ReceiveValueHandle;
        }

        protected void ReceiveValueHandle(object sender, CommandResult args)
        {
            CommandResult = args;
            TimeoutTimer.Stop();
            Signal.Release();
        }

        protected void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            // Clearing the result lets code woken by Signal tell a timeout apart from a real
            // reply.
            CommandResult = null;
            Signal.Release();
            TimeoutTimer.Stop();
        }

        #endregion Methods

        #region Events
        
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Data contract deserialization does not run field initializers, so without this
            // Signal would be null after loading.
            Signal = new SemaphoreSlim(0, 1);
        }

        #endregion Events
    }
}
