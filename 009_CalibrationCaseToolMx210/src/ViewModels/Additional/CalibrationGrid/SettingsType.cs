namespace CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid
{
    /// <summary>
    /// How a column's cells are shown: fixed text, a choice from a list, or an editable value.
    /// </summary>
    public enum SettingsType
    {
        Label,
        Combobox,
        Edit
    }
}
