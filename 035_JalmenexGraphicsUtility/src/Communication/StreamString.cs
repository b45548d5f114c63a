/*
 * Exchanges whole strings over a pipe, encoded as UTF-16 bytes with Encoding.Unicode. ReadString
 * gathers 256-byte chunks until the pipe reports the message complete; WriteString writes, flushes
 * and then blocks until the peer has drained the pipe.
 */
namespace Jalmenex.GraphicsUtility.Communication
{
    using System;
    using System.IO.Pipes;
    using System.Text;
    using System.Threading.Tasks;

    public class StreamString
    {
        private PipeStream ioStream;

        public StreamString(PipeStream ioStream)
        {
            this.ioStream = ioStream;
        }

        public async Task<string> ReadString()
        {
            // A 300-byte message arrives as a 256-byte read followed by a 44-byte read; each chunk
            // is decoded using its own count.
            byte[] messageBytes = new byte[256];
            var messegeString = new StringBuilder();

            if (this.ioStream.CanRead)
            {
                do
                {
                    var readCnt = await this.ioStream.ReadAsync(messageBytes, 0, messageBytes.Length);

                    if (readCnt > 0)
                    {
                        messegeString.Append(Encoding.Unicode.GetString(messageBytes, 0, readCnt));
                        Array.Clear(messageBytes, 0, messageBytes.Length);
                    }
                    else
                    {
                        // A zero-byte read means the other end has closed, so the method fails
                        // instead of looping.
                        throw new InvalidOperationException("disconnected.");
                    }
                }
                while (!this.ioStream.IsMessageComplete);
            }

            // When the stream cannot be read, this returns an empty string without reading.
            return messegeString.ToString();
        }

        public async Task WriteString(string message)
        {
            byte[] outBytes = Encoding.Unicode.GetBytes(message);

            if (this.ioStream.CanWrite)
            {
                await this.ioStream.WriteAsync(outBytes, 0, outBytes.Length);
                await this.ioStream.FlushAsync();
                this.ioStream.WaitForPipeDrain();
            }
        }
    }
}
