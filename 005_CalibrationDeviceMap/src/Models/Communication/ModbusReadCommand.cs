/*
 * Modbus function used to read a register's value; ModbusRegister defaults to
 * ReadHoldingRegisters.
 */
namespace Calibration.DeviceMap.Models.Communication
{
    public enum ModbusReadCommand
    {
        ReadCoil,
        ReadDiscreteInputs,
        ReadHoldingRegisters,
        ReadInputRegisters
    }
}
