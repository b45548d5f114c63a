namespace CalibrationCalculation
{
    /// <summary>
    /// Тип используемого алгоритма
    /// </summary>
    public enum TypeAlgorithm
    {
        /// <summary>Двуточечный алгоритм</summary>
        TwoPoint,

        /// <summary>Двуточечный разностный алгоритм</summary>
        DeltaTwoPoint
    }
}
