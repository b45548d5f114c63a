namespace ReplicationUtilite
{
    public enum ConnectionType
    {
        SerialPort,
        Ethernet
    }
}
