using System.Collections.Generic;

namespace CalibrationUtilityTool.CommonObject.Type
{
    /// <summary>
    /// The register of a sensor-type choice and the choice values (0-based) allowed for it.
    /// </summary>
    public class SensRangeInf
    {
        public SensRangeInf(ushort reg, IEnumerable<int> range)
        {
            Reg = reg;
            Range = new List<int>(range);
        }

        public ushort Reg { get; }

        public List<int> Range { get; }
    }
}
