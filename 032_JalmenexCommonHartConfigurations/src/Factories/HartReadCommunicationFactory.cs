/*
 * Maps a HartReadCommand value to a newly created read communication, returning a fresh object on
 * every call.
 */
using System;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Factories
{
	public static class HartReadCommunicationFactory
	{
		public static IHartReadCommunication GetInstance(HartReadCommand command)
		{
			switch (command)
			{
				case HartReadCommand.Command0:
					return new HartCommand0Communication();
				case HartReadCommand.Command1:
					return new HartCommand1Communication();
				case HartReadCommand.Command2:
					return new HartCommand2Communication();
				case HartReadCommand.Command15:
					return new HartCommand15Communication();
				// Values other than Command0, 1, 2 and 15 throw. The getter and parser factories
				// recognise the same four classes, so all three factories must stay in step.
				default:
					throw new ArgumentOutOfRangeException(nameof(command), "Unsupported command");
			}
		}
	}
}
