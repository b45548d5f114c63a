namespace Calibration.DeviceMap.DataTypes
{
    /// <summary>
    /// Register roles stored by name; renaming breaks stored maps.
    /// </summary>
    public enum TypeRegister
    {
        Incline,
        Offset,
        Signal,
        SensorType,
        SignalL,
        SignalH,
        ColdJunction,
        /// <summary>
        /// The sensor range chosen for a calibrated parameter.
        /// </summary>
        EQL,
    }
}
