/*
 * Exception that wraps a cause with an empty or given message, or carries a message alone; the
 * container reader throws it when building the node tree fails.
 */
using System;

namespace CommonMxCommunication.Exceptions
{
	public class TreeConstructingException : Exception
	{
		public TreeConstructingException (Exception e) : base (string.Empty, e)
		{ }

		public TreeConstructingException (string message, Exception e) : base (message, e)
		{ }

		public TreeConstructingException(string message) : base(message)
		{ }
	}
}
