/*
 * Exception that always carries an inner exception, with an empty message unless one is given.
 */
using System;

namespace CommonMxCommunication.Exceptions
{
	public class ConvertingToConfigFormatException : Exception
	{
		public ConvertingToConfigFormatException (Exception e) : base (string.Empty, e)
		{ }

		public ConvertingToConfigFormatException (string message, Exception e) : base (message, e)
		{ }
	}
}
