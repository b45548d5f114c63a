namespace CalibrationCalculation.Models
{
    /// <summary>
    /// Настройки калибровки
    /// </summary>
    public class CalibrationSetting
    {
        /// <summary>Смещение</summary>
        public double B { get; set; }

        /// <summary>Коэффициент наклона</summary>
        public double K { get; set; } = 1;
    }
}
