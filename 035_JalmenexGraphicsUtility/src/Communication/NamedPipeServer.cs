namespace Jalmenex.GraphicsUtility.Communication
{
    using System;
    using System.IO.Pipes;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// Server end of the named pipe to the chart: one client at a time, whole messages written and
    /// read through StreamString. Where the platform has no message mode (Mono on Unix) the pipe
    /// runs in byte mode.
    /// </summary>
    public class NamedPipeServer : IServer
    {
        private readonly string pipeName;
        private NamedPipeServerStream pipe;
        private StreamString streamString;
        private bool messageMode = true;

        public NamedPipeServer(string pipeName)
        {
            this.pipeName = pipeName;
        }

        public event EventHandler ServerStarted;
        public event EventHandler ClientConnected;
        public event EventHandler Disconnected;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public void Start()
        {
            BeginWaitForConnection();
            ServerStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the pipe with a fresh instance and waits for the next client in the background.
        /// </summary>
        public void BeginWaitForConnection()
        {
            pipe?.Dispose();
            pipe = CreatePipe();
            streamString = new StreamString(pipe);
            WaitForConnection(pipe, streamString);
        }

        public async Task Send(string message)
        {
            try
            {
                await streamString.WriteString(message);
            }
            catch (PlatformNotSupportedException)
            {
                // WaitForPipeDrain exists only on Windows; the message is written and flushed.
            }
        }

        public void Dispose()
        {
            pipe?.Dispose();
            pipe = null;
        }

        private NamedPipeServerStream CreatePipe()
        {
            try
            {
                return new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1,
                    PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            }
            catch (PlatformNotSupportedException)
            {
                messageMode = false;
                return new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            }
        }

        private async void WaitForConnection(NamedPipeServerStream serverPipe, StreamString reader)
        {
            try
            {
                await serverPipe.WaitForConnectionAsync();
            }
            catch (Exception)
            {
                // The pipe was disposed before a client came.
                return;
            }

            ClientConnected?.Invoke(this, EventArgs.Empty);

            while (true)
            {
                string message;
                try
                {
                    message = await Read(serverPipe, reader);
                }
                catch (Exception)
                {
                    // The client has gone, or this pipe was replaced or disposed.
                    if (serverPipe == pipe)
                    {
                        Disconnected?.Invoke(this, EventArgs.Empty);
                    }

                    return;
                }

                MessageReceived?.Invoke(this, new MessageReceivedEventArgs(message));
            }
        }

        /// <summary>
        /// A byte-mode pipe keeps no message boundaries, so it hands on what one read returns.
        /// </summary>
        private async Task<string> Read(NamedPipeServerStream serverPipe, StreamString reader)
        {
            if (messageMode)
            {
                return await reader.ReadString();
            }

            var buffer = new byte[256];
            var count = await serverPipe.ReadAsync(buffer, 0, buffer.Length);
            if (count == 0)
            {
                throw new InvalidOperationException("disconnected.");
            }

            return Encoding.Unicode.GetString(buffer, 0, count);
        }
    }
}
