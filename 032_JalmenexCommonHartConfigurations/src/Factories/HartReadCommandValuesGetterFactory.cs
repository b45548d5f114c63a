/*
 * Picks the values getter that matches the runtime type of a read communication. Each of the four
 * supported command classes is paired with the getter for its shared buffer.
 */
using System;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Interfaces;
using Jalmenex.Common.HartConfigurations.Parsers;

namespace Jalmenex.Common.HartConfigurations.Factories
{
	public static class HartReadCommandValuesGetterFactory
	{
        public static IHartReadCommandValuesGetter GetInstance(IHartReadCommunication communication)
        {
	        if (communication is HartCommand0Communication)
		        return new HartCommand0ValuesGetter();
			if (communication is HartCommand1Communication)
				return new HartCommand1ValuesGetter();
	        if (communication is HartCommand2Communication)
		        return new HartCommand2ValuesGetter();
			if (communication is HartCommand15Communication)
				return new HartCommand15ValuesGetter();
	        // Anything else, including null or HartCommand7Communication, throws
	        // ArgumentOutOfRangeException. Because the checks use is, subclasses also match.
	        throw new ArgumentOutOfRangeException(nameof(communication), "Unsupported communication");
        }
	}
}
