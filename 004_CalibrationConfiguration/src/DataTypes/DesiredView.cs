/*
 * Display style options numbered 0 to 3, with None as zero.
 */
namespace Calibration.Configuration.DataTypes
{
    public enum DesiredView
    {
        None = 0,
        DecimalWithErrorCode = 1,
        Extended = 2,
        Temperature = 3
    }
}
