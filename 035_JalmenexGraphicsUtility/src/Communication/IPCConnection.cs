/*
 * Declares a disposable two-way link that sends string messages asynchronously and raises events
 * on disconnection and on each received message. IServer adds a start step, waiting for a client,
 * and events for server start and client connection.
 */
namespace Jalmenex.GraphicsUtility.Communication
{
    public interface IPCConnection : IDisposable
    {
        Task Send(string message);
        event EventHandler Disconnected;
        event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }

    public interface IServer : IPCConnection, IDisposable
    {
        void Start();
        event EventHandler ServerStarted;
        event EventHandler ClientConnected;
        void BeginWaitForConnection();
    }
}
