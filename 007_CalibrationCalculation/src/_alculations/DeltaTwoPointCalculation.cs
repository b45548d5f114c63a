/*
 * Computes an offset-only calibration, where the slope stays 1 and the offset comes from the
 * second point.
 */
using System;
using System.Collections.Generic;
using CalibrationCalculation.Interfaces;
using CalibrationCalculation.Models;

namespace CalibrationCalculation.Сalculations
{
    /// <summary>Разностный двухточечный алгоритм</summary>
    public class DeltaTwoPointCalculation : ICalibrationCalculation
    {
        public CalibrationSetting Calculation(IList<CheckPoint> points)
        {
            if (points == null)
                throw new ArgumentNullException("points");
            // Only points[1] is read, so fewer than two points throws; e.g. X=4, Y=6 gives B=2.
            var setting = new CalibrationSetting()
            {
                K = 1,
                B = points[1].Y - 1 * points[1].X
            };

            return setting;
        }
    }
}
