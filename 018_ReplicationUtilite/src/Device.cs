using ReplicationUtilite.DomainLayer;
using TransportLevel;

namespace ReplicationUtilite
{
    /// <summary>
    /// Прибор, в который записывается проект: способ связи, адрес и то, что о нём известно.
    /// </summary>
    public class Device
    {
        public Device()
        {
            ConnectionType = ConnectionType.SerialPort;
            Address = 1;
            Protocol = new JalmenexProtocol();
        }

        public ConnectionType ConnectionType { get; set; }

        public string IpAddress { get; set; }

        public int Address { get; set; }

        public JalmenexProtocol Protocol { get; private set; }

        /// <summary>What the device told about itself at the last poll; null while it does not answer.</summary>
        public DeviceIdentification Identification { get; set; }

        /// <summary>The device password that was checked at the last poll (ContainersVer2).</summary>
        public string Password { get; set; }
    }
}
