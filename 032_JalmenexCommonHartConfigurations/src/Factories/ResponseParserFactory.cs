/*
 * Chooses the response parser for a read communication by its runtime type, so each supported
 * command's reply is decoded into its own shared buffer type.
 */
using System;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Interfaces;
using Jalmenex.Common.HartConfigurations.Parsers;

namespace Jalmenex.Common.HartConfigurations.Factories
{
	public static class ResponseParserFactory
	{
	    public static IResponseParser GetInstance(IHartReadCommunication communication)
        {
			if (communication is HartCommand0Communication)
				return new HartCommand0ResponseParser();
			if (communication is HartCommand1Communication)
				return new HartCommand1ResponseParser();
	        if (communication is HartCommand2Communication)
		        return new HartCommand2ResponseParser();
			if (communication is HartCommand15Communication)
				return new HartCommand15ResponseParser();
			// The type tests use is, so subclasses of these classes match too. Anything else, null
			// included, throws ArgumentOutOfRangeException.
			throw new ArgumentOutOfRangeException(nameof(communication), "Unsupported communication");
        }
	}
}
