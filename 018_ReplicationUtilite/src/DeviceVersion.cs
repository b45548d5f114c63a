namespace ReplicationUtilite
{
    /// <summary>
    /// Версия контейнеров прибора: Default и Version1 (Series200) говорят по протоколу Jalmenex,
    /// Version2 (ContainersVer2) по Modbus.
    /// </summary>
    public enum DeviceVersion
    {
        Default,
        Version1,
        Version2
    }
}
