/*
 * Declares a serializable subclass of FirmwareLocalUpdateService that adds no members.
 */
using System;

namespace Jalmenex.CommonConfiguration.Services {
	/// <summary>
	/// SerializableAttribute isn't inherited, so this type must declare it itself.
	/// </summary>
	[Serializable]
	public class FirmwareCs2Service : FirmwareLocalUpdateService {
		public FirmwareCs2Service() {
		}
	}
}
