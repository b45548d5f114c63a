using System.Collections.Generic;
using CalibrationCalculation.Models;

namespace CalibrationCalculation.Interfaces
{
    /// <summary>
    /// Интерфейс для получения настроек калибровки
    /// </summary>
    public interface ICalibrationCalculation
    {
        /// <summary>
        /// Расчет, возвращает линейные настройки
        /// </summary>
        /// <param name="points">Точки</param>
        CalibrationSetting Calculation(IList<CheckPoint> points);
    }
}
