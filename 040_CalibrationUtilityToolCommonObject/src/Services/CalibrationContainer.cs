namespace CalibrationUtilityTool.CommonObject.Services
{
    /// <summary>
    /// A calibration container of a device: its id and caption.
    /// </summary>
    public class CalibrationContainer
    {
        public CalibrationContainer(int id, string caption)
        {
            Id = id;
            Caption = caption;
        }

        public int Id { get; }

        public string Caption { get; }

        public override string ToString()
        {
            return Caption;
        }
    }
}
