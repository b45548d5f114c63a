namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    /// <summary>
    /// The kind of a grid column; the view shows it with the template "{kind}ColumnTemplate".
    /// </summary>
    public enum SettingsType
    {
        Number,
        Signal,
        Measuring,
        Checkpoint,
        Coefficient,
        Status
    }
}
