using Modbus.Message;

namespace Adjustment.ModbusConfigurations.DeviceStructs
{
    /// <summary>
    /// An exception response read from a captured frame.
    /// </summary>
    public class ModbusError : SlaveExceptionResponse
    {
    }
}
