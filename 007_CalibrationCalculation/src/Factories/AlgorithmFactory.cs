/*
 * Builds a new calibration calculation object for the TypeAlgorithm value passed in, so callers
 * pick the formula by enum value.
 */
using System;
using CalibrationCalculation.Interfaces;
using CalibrationCalculation.Сalculations;

namespace CalibrationCalculation.Factories
{
    public class AlgorithmFactory: IAlgorithmFactory
    {
        public ICalibrationCalculation GetInstance(TypeAlgorithm type)
        {
            // Each call returns a fresh instance, so no calculation object is shared between
            // callers.
            switch (type)
            {
                case TypeAlgorithm.TwoPoint:
                    return new TwoPointCalculation();
                case TypeAlgorithm.DeltaTwoPoint:
                    return new DeltaTwoPointCalculation();
                default:
                    // Any value without a case, including an integer cast to TypeAlgorithm, throws
                    // here.
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
