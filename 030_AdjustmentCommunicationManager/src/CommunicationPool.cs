/*
 * Hands out exclusive TCP and serial links keyed by name, and reuses an open link when one exists.
 * Each link sits in one of two concurrent maps: ConnectionsInUse while a caller holds it, and
 * AvailableOpenConnections after ReleaseConnection hands it back. A Get call looks in the
 * available map first and then in the in-use map, where Activate waits for the current holder.
 * Only when neither map has the link does it open a new transport and subscribe to its events. A
 * caller returns each link with ReleaseConnection or DiscardCorruptedConnection, which start its
 * idle close timer, and the timer's Closed event drops the link from the pool.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Adjustment.CommunicationManager
{
    public static class CommunicationPool
    {
        /// <summary>
        /// Serializes ReleaseConnection and DiscardCorruptedConnection with each other, so only one
        /// of them at a time moves a link out of the in-use map and frees it; the Get methods do
        /// not take it.
        /// </summary>
        private static readonly Semaphore SemaphoreRelease = new Semaphore(1, 1);

        // Concurrent, since the Get methods and the close timers' threads change them without that
        // semaphore.
        private static readonly IDictionary<string, Connection> ConnectionsInUse = new ConcurrentDictionary<string, Connection>();
        private static readonly IDictionary<string, Connection> AvailableOpenConnections = new ConcurrentDictionary<string, Connection>();

        public static async Task<TcpConnection> GetTcpConnection(IPAddress address, int port)
        {
            try
            {
                Connection connectionInUse;
                // The key is the address text followed directly by the port digits, the same
                // string TcpConnection.Name builds, so this lookup finds a link this method made
                // for the same endpoint.
                AvailableOpenConnections.TryGetValue($"{address}{port}", out connectionInUse);

                if (connectionInUse != null)
                {
                    var tcpConnection = (TcpConnection) connectionInUse;
                    // Activate takes the link's own semaphore before the link leaves the available
                    // map; if another caller already holds it, this waits up to 15 seconds and may
                    // throw TimeoutException.
                    connectionInUse.Activate();
                    AvailableOpenConnections.Remove(tcpConnection.Name);
                    // A pooled socket may have dropped while idle; it has already left the
                    // available set, so it is not handed out again, and it is closed here.
                    if (!tcpConnection.Transport.Connected)
                    {
                        tcpConnection.Closed -= OnConnectionClosed;
                        tcpConnection.Corrupted -= OnConnectionCorrupted;
                        tcpConnection.Transport.Close();
                        throw new InvalidOperationException(address.ToString());
                    }

                    ConnectionsInUse[tcpConnection.Name] = connectionInUse;
                    return tcpConnection;
                }

                // A link still held by another caller is shared by waiting. Activate blocks until
                // the holder's ReleaseConnection frees the semaphore, and that release has already
                // put the link in the available map, so it is removed from there before going back
                // into the in-use map.
                ConnectionsInUse.TryGetValue($"{address}{port}", out connectionInUse);

                if (connectionInUse != null)
                {
                    connectionInUse.Activate();
                    AvailableOpenConnections.Remove(connectionInUse.Name);
                    ConnectionsInUse[connectionInUse.Name] = connectionInUse;
                    return (TcpConnection) connectionInUse;
                }


                var tcpClient = new TcpClient();
                var conectTask = tcpClient.ConnectAsync(address, port);
                // The connect gets a fixed 250 ms; a connect still pending and one that failed
                // both surface as TimeoutException, and no pool entry is made.
                await Task.Delay(250);
                if (!conectTask.IsCompleted || conectTask.IsFaulted)
                    throw new TimeoutException();

                var newTcpConnection = new TcpConnection(tcpClient, address.ToString(), port);
                // The pool subscribes only when it creates a transport; a reused link keeps these
                // handlers until Closed or Corrupted removes them.
                newTcpConnection.Closed += OnConnectionClosed;
                newTcpConnection.Corrupted += OnConnectionCorrupted;
                newTcpConnection.Activate();
                ConnectionsInUse[newTcpConnection.Name] = newTcpConnection;
                return newTcpConnection;
            }
            finally
            {

            }
        }

        /// <summary>
        /// True while a caller holds the port.
        /// </summary>
        public static bool IsBusySerialPortConnection(string portName)
        {
            return portName != null && ConnectionsInUse.ContainsKey(portName);
        }

        /// <summary>
        /// By default, any output still queued on a reused port is discarded.
        /// </summary>
        public static SerialConnection GetSerialPortConnection(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            return GetSerialPortConnection(portName, baudRate, parity, dataBits, stopBits, true);
        }

        /// <param name="discardOutBuffer">false keeps the bytes a previous holder left queued on a reused port.</param>
        public static SerialConnection GetSerialPortConnection(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, bool discardOutBuffer)
        {
            Connection currentConnection = null;

            try
            {
                AvailableOpenConnections.TryGetValue(portName, out currentConnection);

                if (currentConnection != null)
                {
                    var serialConnection = (SerialConnection) currentConnection;
                    serialConnection.Activate();
                    // A reused port may have been opened with other line settings, so it is
                    // reconfigured before the caller gets it.
                    CheckSerialPortSettings(serialConnection.Transport, baudRate, parity, dataBits, stopBits);
                    AvailableOpenConnections.Remove(serialConnection.Name);
                    ConnectionsInUse[serialConnection.Name] = serialConnection;
                    if (discardOutBuffer)
                        serialConnection.Transport.DiscardOutBuffer();
                    return serialConnection;
                }

                ConnectionsInUse.TryGetValue(portName, out currentConnection);
                if (currentConnection != null)
                {
                    var serialConnection = (SerialConnection) currentConnection;
                    serialConnection.Activate();
                    CheckSerialPortSettings(serialConnection.Transport, baudRate, parity, dataBits, stopBits);
                    AvailableOpenConnections.Remove(serialConnection.Name);
                    ConnectionsInUse[serialConnection.Name] = serialConnection;
                    if (discardOutBuffer)
                        serialConnection.Transport.DiscardOutBuffer();
                    return serialConnection;
                }

                var transport = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
                transport.Open();
                var newSerialConnection = new SerialConnection(transport);
                newSerialConnection.Closed += OnConnectionClosed;
                newSerialConnection.Corrupted += OnConnectionCorrupted;
                newSerialConnection.Activate();
                ConnectionsInUse[newSerialConnection.Name] = newSerialConnection;
                return newSerialConnection;
            }
            catch (Exception e)
            {
                // Failures before any pooled link was found, such as opening a new port, propagate
                // unchanged, and so does a timed-out Activate, whose semaphore was never taken and
                // whose link still belongs to its holder.
                if (currentConnection == null || e is TimeoutException)
                    throw;
                // A link that fails after it was found, for example when reopening it with new
                // settings throws, is dropped from both maps and its semaphore freed, so the next
                // call for this port name builds a new SerialPort.
                if (AvailableOpenConnections.ContainsKey(currentConnection.Name))
                    AvailableOpenConnections.Remove(currentConnection.Name);
                if (ConnectionsInUse.ContainsKey(currentConnection.Name))
                    ConnectionsInUse.Remove(currentConnection.Name);
                currentConnection.Release();
                throw;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Leaves the port alone when baud rate, parity, data bits and stop bits all match;
        /// otherwise it closes the port, applies all four settings and opens it again. For example,
        /// a port last used at 9600 baud and now asked for at 115200 is reopened at 115200.
        /// </summary>
        private static void CheckSerialPortSettings(SerialPort currentPort, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            if (currentPort.BaudRate == baudRate
                && currentPort.Parity == parity
                && currentPort.DataBits == dataBits
                && currentPort.StopBits == stopBits)
                return;
            currentPort.Close();
            currentPort.BaudRate = baudRate;
            currentPort.Parity = parity;
            currentPort.DataBits = dataBits;
            currentPort.StopBits = stopBits;
            currentPort.Open();
        }

        /// <summary>
        /// Returns a held link to the pool. A null link, or one not in the in-use map because it
        /// was already released or discarded, is ignored, so a second release does not free the
        /// link's semaphore twice.
        /// </summary>
        public static void ReleaseConnection(Connection connection)
        {
            SemaphoreRelease.WaitOne();
            try
            {
                if (connection == null || !ConnectionsInUse.ContainsKey(connection.Name))
                    return;

                ConnectionsInUse.Remove(connection.Name);
                // The link is made available before its semaphore is freed, so a caller woken in
                // Activate finds it in the available map and takes it out.
                AvailableOpenConnections[connection.Name] = connection;

                // Release starts the idle timer; if no caller activates the link before the timer
                // fires, the derived class closes the transport and raises Closed.
                connection.Release();
            }
            finally
            {
                SemaphoreRelease.Release();
            }
        }

        /// <summary>
        /// Works like ReleaseConnection, but the link is not put in the available map, so no later
        /// Get finds it. Its semaphore is still freed and its close timer started, so the transport
        /// is closed when the timer fires, unless a caller already waiting in Activate takes the
        /// link first.
        /// </summary>
        public static void DiscardCorruptedConnection(Connection connection)
        {
            SemaphoreRelease.WaitOne();
            try
            {
                if (connection == null || !ConnectionsInUse.ContainsKey(connection.Name))
                    return;

                ConnectionsInUse.Remove(connection.Name);

                connection.Release();
            }
            finally
            {
                SemaphoreRelease.Release();
            }
        }

        /// <summary>
        /// Raised after the idle timer has closed the transport; the link is unsubscribed and
        /// dropped from the available map so a closed link is not handed out again.
        /// </summary>
        private static void OnConnectionClosed(object sender, EventArgs eventArgs)
        {
            var connection = (Connection)sender;
            connection.Closed -= OnConnectionClosed;
            connection.Corrupted -= OnConnectionCorrupted;
            AvailableOpenConnections.Remove(connection.Name);
        }

        /// <summary>
        /// Only unsubscribes: the link stays in whichever map holds it, and Activate returns after
        /// raising Corrupted, so the Get call that triggered the event still hands the link out.
        /// </summary>
        private static void OnConnectionCorrupted(object sender, EventArgs eventArgs)
        {
            var connection = (Connection)sender;
            connection.Closed -= OnConnectionClosed;
            connection.Corrupted -= OnConnectionCorrupted;
        }
    }
}
