using Modbus.Message;

namespace Adjustment.ModbusConfigurations.Interfaces
{
    /// <summary>
    /// A Modbus frame as captured on a line; ModbusMessage is null when the frame cannot be read.
    /// </summary>
    public interface IModbusFrame
    {
        IModbusMessage ModbusMessage { get; }
    }
}
