/*
 * Fits the straight line through the first two points and returns its slope K and offset B.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalibrationCalculation.Interfaces;
using CalibrationCalculation.Models;

namespace CalibrationCalculation.Сalculations
{
    /// <summary>Двухточечный алгоритм</summary>
    public class TwoPointCalculation : ICalibrationCalculation
    {
        public CalibrationSetting Calculation(IList<CheckPoint> points)
        {
            if (points == null)
                throw new ArgumentNullException("points");
            // A single point is paired with the origin, which is inserted at the front of the
            // caller's own list.
            if (points.Count < 2)
                points.Insert(0, new CheckPoint() {X = 0, Y = 0});

            // E.g. (1,3) and (3,7) give K=2 and B=1; equal X values give infinity or NaN, not an
            // exception.
            var setting = new CalibrationSetting()
            {
                K = (points[1].Y - points[0].Y) / (points[1].X - points[0].X),
                B = points[0].Y - ((points[1].Y - points[0].Y) / (points[1].X - points[0].X)) * points[0].X
            };
            return setting;
        }
    }
}
