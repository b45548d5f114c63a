/*
 * Lets callers get a calculation by algorithm type without naming its concrete class.
 */
namespace CalibrationCalculation.Interfaces
{
    public interface IAlgorithmFactory
    {
        ICalibrationCalculation GetInstance(TypeAlgorithm type);
    }
}
