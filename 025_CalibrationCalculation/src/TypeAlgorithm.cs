/*
 * Selects which formula AlgorithmFactory builds; explicit numbers fix each value.
 */
namespace Calibration.Calculation
{
    public enum TypeAlgorithm
    {
        Incline=0,
        DeltaTwoPoint=1,
        Polynomial1=2,
        Polynomial2=3,
        HyperboleTwoPoint =4
    }
}
