/*
 * Exception that carries only a message, with no inner exception.
 */
using System;

namespace CommonMxCommunication.Exceptions
{
	public class VersionException : Exception
	{
		public VersionException(string message) : base(message)
		{ }
	}
}
