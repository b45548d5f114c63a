/*
 * Maps a HartWriteCommand value to a newly created write communication, returning a fresh object
 * on every call.
 */
using System;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Factories
{
	public static class HartWriteCommunicationFactory
	{
		public static IHartWriteCommunication GetInstance(HartWriteCommand command)
		{
			switch (command)
			{
				case HartWriteCommand.Command34:
					return new HartCommand34Communication();
				case HartWriteCommand.Command35:
					return new HartCommand35Communication();
				case HartWriteCommand.Command40:
					return new HartCommand40Communication();
				case HartWriteCommand.Command44:
					return new HartCommand44Communication();
				case HartWriteCommand.Command47:
					return new HartCommand47Communication();
				// Only commands 34, 35, 40, 44 and 47 are mapped here. Any other value throws
				// ArgumentOutOfRangeException.
				default:
					throw new ArgumentOutOfRangeException(nameof(command), "Unsupported command");
			}
		}
	}
}
