namespace Calibration.Configuration.DataTypes
{
    /// <summary>
    /// Отображает проверяемый сценарий
    /// </summary>
    public enum TypeScenario
    {
        /// <summary>
        /// Standard is the first member, so it is the default value of the enum.
        /// </summary>
        Standard,
        Custom
    }
}
