/*
 * Reports whether a configuration's protocol offers version choice: every protocol except the
 * file-configuration and HART protocol names counts as versioned.
 */
using CommunicationsUiControls.ViewModels;
using FenleLix.Localization.Properties;

namespace OfflineCommunication.Classes
{
	public static class ProtocolChecker
	{
		public static bool IsVersioned(DeviceConfigurationViewModel deviceConfigurationViewModel)
		{
			return deviceConfigurationViewModel.Protocol != Resources.FileConfiguration_ProtocolName
			       && deviceConfigurationViewModel.Protocol != Resources.HartProtocol_Name;
		}
	}
}
