namespace Jalmenex.CommonConfiguration.Communications
{
    /// <summary>
    /// Saved XML stores member names, so renaming breaks reading saved settings.
    /// </summary>
    public enum ModbusWriteCommand
    {
        WriteSingleCoil,
        WriteSingleRegister,
        WriteMultipleCoils,
        WriteMultipleRegisters
    }
}
