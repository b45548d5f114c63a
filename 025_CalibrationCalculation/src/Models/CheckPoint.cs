/*
 * A mutable pair of X and Y values for one calibration point.
 */
namespace Calibration.Calculation.Models
{
    public class CheckPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
