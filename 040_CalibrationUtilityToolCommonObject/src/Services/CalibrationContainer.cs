namespace CalibrationUtilityTool.CommonObject.Services
{
    /// <summary>
    /// A calibration container of a device: its id and name.
    /// </summary>
    public class CalibrationContainer
    {
        public CalibrationContainer(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
