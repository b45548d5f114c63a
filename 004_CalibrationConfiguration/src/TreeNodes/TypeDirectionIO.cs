namespace Calibration.Configuration.TreeNodes
{
    /// <summary>
    /// Тип канала (вход или выход)
    /// </summary>
    public enum TypeDirectionIO
    {
        /// <summary>
        /// Input is the default value of the enum when none is set.
        /// </summary>
        Input,
        Output
    }
}
