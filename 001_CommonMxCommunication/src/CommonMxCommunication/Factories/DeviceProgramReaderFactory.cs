using FenleLix.Localization.Properties;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Strategies;

namespace CommonMxCommunication.Factories
{
    /// <summary>
    /// Фабрика получения стратегии перечитывания списка команд прибора.
    /// </summary>
    public static class DeviceProgramReaderFactory
    {
        /// <summary>
        /// Возвращает нужную стратегию перечитывания списка команд прибора по номеру версии.
        /// </summary>
        /// <exception cref="VersionException"></exception>
        public static IDeviceProgramReaderStrategy GetDevicProgramReader(string version)
        {
            // Version strings must match exactly: "4.0" or " 4" are unsupported, and all three
            // listed versions share the same reader.
            if (version == "3" || version == "4" || version == "4.1")
            {
                return new DeviceReaderVersion1();
            }

            throw new VersionException(Resources.ConfigurationProtocol_DeviceVersionNotSupportedError);
        }
    }
}
