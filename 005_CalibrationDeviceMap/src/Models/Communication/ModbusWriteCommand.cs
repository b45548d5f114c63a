/*
 * Modbus function used to write a register's value; ModbusRegister defaults to
 * WriteMultipleRegisters.
 */
namespace Calibration.DeviceMap.Models.Communication
{
    public enum ModbusWriteCommand
    {
        WriteSingleCoil,
        WriteSingleRegister,
        WriteMultipleCoils,
        WriteMultipleRegisters,
    }
}
