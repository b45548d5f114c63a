namespace Jalmenex.CommonConfiguration.Communications
{
    /// <summary>
    /// Values enter the Modbus identity hash; keep the existing order unchanged.
    /// </summary>
    public enum ModbusReadCommand
    {
        ReadCoil,
        ReadDiscreteInputs,
        ReadHoldingRegisters,
        ReadInputRegisters
    }
}
