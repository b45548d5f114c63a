namespace ReplicationUtilite.Properties
{
    /// <summary>
    ///   Строки мастера тиражирования (Resources.resx).
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("ReplicationUtilite.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>Connecting...</summary>
        internal static string ConnectionInProgress => ResourceManager.GetString("ConnectionInProgress", Culture);

        /// <summary>The device is not connected.</summary>
        internal static string DeviceNotConnected => ResourceManager.GetString("DeviceNotConnected", Culture);

        /// <summary>The device does not answer. Reconnect it and repeat the operation.</summary>
        internal static string DeviceOfflineReconnectAndRepeatOperation => ResourceManager.GetString("DeviceOfflineReconnectAndRepeatOperation", Culture);

        /// <summary>Communication with the device was lost.</summary>
        internal static string DeviceWasLost => ResourceManager.GetString("DeviceWasLost", Culture);

        /// <summary>The device was not found after the firmware update.</summary>
        internal static string DeviceWasNotDefined => ResourceManager.GetString("DeviceWasNotDefined", Culture);

        /// <summary>The device password is wrong.</summary>
        internal static string EnteredWrongPassword => ResourceManager.GetString("EnteredWrongPassword", Culture);

        /// <summary>Enter an IP address as four numbers 0-255 separated by dots.</summary>
        internal static string IpValidationError => ResourceManager.GetString("IpValidationError", Culture);

        /// <summary>Serial port and IP address arguments cannot be mixed.</summary>
        internal static string WrongCommandLineArguments => ResourceManager.GetString("WrongCommandLineArguments", Culture);

        /// <summary>The device loader version {0} does not match the project's loader version {1}.</summary>
        internal static string String3 => ResourceManager.GetString("String3", Culture);

        /// <summary>The loader version {0} does not match the project's loader version {1}.</summary>
        internal static string String4 => ResourceManager.GetString("String4", Culture);

        /// <summary>The device loader refused a frame.</summary>
        internal static string String5 => ResourceManager.GetString("String5", Culture);

        /// <summary>The device did not answer after 3 attempts.</summary>
        internal static string String6 => ResourceManager.GetString("String6", Culture);

        /// <summary>The device firmware {0} differs from the project's firmware {1}: the firmware will be written.</summary>
        internal static string String13 => ResourceManager.GetString("String13", Culture);

        /// <summary>Connected device: {0}, firmware {1}.</summary>
        internal static string String14 => ResourceManager.GetString("String14", Culture);

        /// <summary>The project was written to the device.</summary>
        internal static string ProjectWritten => ResourceManager.GetString("ProjectWritten", Culture);
    }
}
