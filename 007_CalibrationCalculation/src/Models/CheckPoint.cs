namespace CalibrationCalculation.Models
{
    /// <summary>
    /// Точка калибровки
    /// </summary>
    public class CheckPoint
    {
        /// <summary>Значение входного сигнала</summary>
        public double X { get; set; }

        /// <summary>Значение выходного сигнала</summary>
        public double Y { get; set; }
    }
}
