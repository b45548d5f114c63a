/*
 * Modbus read operations, each valued as its standard protocol function code.
 */
namespace Calibration.Configuration.Communications
{
    public enum ModbusReadCommand
    {
        ReadCoil = 1,
        ReadDiscreteInputs = 2,
        ReadHoldingRegisters = 3,
        ReadInputRegisters = 4
    }
}
