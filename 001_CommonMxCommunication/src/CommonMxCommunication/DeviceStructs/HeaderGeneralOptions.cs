using System.Runtime.InteropServices;

namespace CommonMxCommunication.DeviceStructs
{
    /// <summary>
    /// Layout is meant for marshalling, so field order and the fixed 32-byte name array must stay
    /// in step with the device's header format.
    /// </summary>
    public struct HeaderGeneralOptions
    {
        /// <summary>
        /// ContainerName must hold exactly this many bytes when marshalled.
        /// </summary>
        private const int MaxContainerNameSize = 32;

        /// <summary>
        ///     Идентификатор контейнера
        /// </summary>
        public uint Id;

        /// <summary>
        ///     Приоритет контейнера
        /// </summary>
        public uint ContainerPriority;

        /// <summary>
        ///     Период (мсек.) запуска тестового контейнера контейнера. Контейнер должен быть загружен в неактивном режиме
        /// </summary>
        public uint ContainerPeriod;

        /// <summary>
        ///     Максимальный размер контейнера заголовка 32 байта
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxContainerNameSize)]
        public byte[] ContainerName;

        /// <summary>
        ///     Сторожевой таймер приложения
        /// </summary>
        public short WatchdogTime;
    }
}
