/*
 * Which of the two coefficients, Incline or Offset, a Parameter refers to.
 */
namespace Calibration.DeviceMap.DataTypes
{
    public enum TypeParameter
    {
        Incline,
        Offset
    }
}
