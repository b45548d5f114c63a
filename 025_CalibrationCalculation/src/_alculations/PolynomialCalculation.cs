/*
 * Fits a polynomial of degree n-1 exactly through n points by solving the Vandermonde system with
 * Cramer's rule using MathNet determinants, storing coefficients from the highest power down.
 */
using System.Linq;
using Calibration.Calculation.Interfaces;
using Calibration.Calculation.Models;
using MathNet.Numerics.LinearAlgebra;

namespace Calibration.Calculation.Сalculations
{
    public class PolynomialCalculation : ICalibrationCalculation
    {
        public CalibrationSetting Calculate(System.Collections.Generic.IList<CheckPoint> points)
        {
            var setting = new CalibrationSetting();
            // A zero determinant, as when two points share an X, makes every coefficient infinite
            // or NaN.
            var detMatrixPolynomial = CreateMatrix(points).Determinant();
            // Submatrix i replaces column i with the Y values and yields coefficient i.
            var detSubMatrixes = points.Select((t, i) => CreateMatrix(points, true, i)).ToList();
            foreach (var matrix in detSubMatrixes)
            {
                // Example: (0, 1) and (1, 2) give det -1, sub-determinants -1 and -1, so
                // coefficients 1 and 1, meaning Y = X + 1.
                setting.Add(matrix.Determinant()/ detMatrixPolynomial);
            }

            return setting;
        }

        private Matrix<double> CreateMatrix(System.Collections.Generic.IList<CheckPoint> points, bool isSubMatrix = false,
            int subMatrixColumnIndex = 0)
        {
            var matrix = new double[points.Count,points.Count];
            var i = 0;
            foreach (var point in points)
            {
                for (var j = 0; j < points.Count; j++)
                {
                    if(isSubMatrix && subMatrixColumnIndex == j)
                        matrix[i, j] = point.Y;
                    else
                        matrix[i, j] = System.Math.Pow(point.X, points.Count - j - 1);
                }
                i++;
            }

            return MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(matrix);
        }
    }
}
