/*
 * Maps each TypeAlgorithm value to a new calibration algorithm object, so a caller picks a formula
 * by enum and then calls Calculate on the result.
 */
using System;
using Calibration.Calculation.Interfaces;
using Calibration.Calculation.Сalculations;

namespace Calibration.Calculation.Factories
{
    public static class AlgorithmFactory
    {
        public static ICalibrationCalculation GetInstance(TypeAlgorithm type)
        {
            switch (type)
            {
                case TypeAlgorithm.Incline:
                    return new InclineCalculation();
                case TypeAlgorithm.DeltaTwoPoint:
                    return new DeltaTwoPointCalculation();
                case TypeAlgorithm.Polynomial1:
                    return new PolynomialCalculation();
                // Polynomial1 and Polynomial2 build the same class, because the polynomial degree
                // comes from how many points are passed.
                case TypeAlgorithm.Polynomial2:
                    return new PolynomialCalculation();
                case TypeAlgorithm.HyperboleTwoPoint:
                    return new HyperboleTwoPointCalculation();
                default:
                    // A value outside the named members, such as a cast integer 7, throws.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
