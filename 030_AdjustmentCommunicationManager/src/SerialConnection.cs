using System.IO.Ports;
using System.Timers;

namespace Adjustment.CommunicationManager
{
    public sealed class SerialConnection : Connection
    {
        public SerialConnection(SerialPort transport)
        {
            Transport = transport;
            CloseConnectionTimer.Interval = 1000 * 5;
        }

        public SerialPort Transport { get; }

        /// <summary>
        /// An empty name stands in when the port has none.
        /// </summary>
        internal override string Name => Transport.PortName ?? "";

        protected override void OnCloseConnectionTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                // Unsubscribing first makes the close run at most once for this link, even if the
                // timer is started again.
                CloseConnectionTimer.Elapsed -= OnCloseConnectionTimerElapsed;
                Transport.Close();
                Transport.Dispose();
            }
            finally
            {
                // Closed is raised even when closing or disposing throws, so the pool still drops
                // the link.
                OnClosed();
            }
        }
    }
}
