/*
 * Event data that carries the text of one message the pipe server received.
 */
using System;

namespace Jalmenex.GraphicsUtility.Communication
{
    public class MessageReceivedEventArgs : EventArgs
    {
        public string Message { get; }

        public MessageReceivedEventArgs(string message)
        {
            Message = message;
        }
    }
}
