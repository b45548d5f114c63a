/*
 * Contract for an access rule, exposing only a settable Type string.
 */
namespace Calibration.Configuration.CalibrationTree.Base
{
    public interface IAccessRule
    {
        string Type { get; set; }
    }
}
