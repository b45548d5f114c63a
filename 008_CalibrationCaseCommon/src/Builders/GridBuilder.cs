using CalibrationCaseCommon.ViewModels.GridViewModel;

namespace CalibrationCaseCommon.Builders
{
    /// <summary>
    /// Построитель таблицы измерительных каналов.
    /// </summary>
    public abstract class GridBuilder
    {
        /// <summary>
        /// Таблица измерительных каналов.
        /// </summary>
        public GridViewModelBase Grid { get; protected set; }

        /// <summary>
        /// Конструирует таблицу измерительных каналов.
        /// </summary>
        public virtual void Build()
        {
            // CreateGrid must run first, because every following step configures the Grid it
            // creates. Each Set step does nothing unless a subclass overrides it.
            CreateGrid();
            
            // Columns are configured before SetRows, so rows are formed only after the full column
            // set is in place.
            SetNumberColumn();
            SetSignalColumn();
            SetMeasuringColumn();
            SetCheckpointColumn();
            SetCoefficientColumn();
            SetStatusColumn();
            SetRows();

            // The scheme and the instruction journal are set last, once the table itself is
            // complete.
            SetSchema();
            SetInstruction();
        }

        /// <summary>
        /// Создаёт таблицу измерительных каналов.
        /// </summary>
        public abstract void CreateGrid();

        /// <summary>
        /// Настраивает столбец с номерами измерительных каналов.
        /// </summary>
        public virtual void SetNumberColumn()
        {}

        /// <summary>
        /// Настраивает столбец со значением калиброванного сигнала.
        /// </summary>
        public virtual void SetSignalColumn()
        {}

        /// <summary>
        /// Настраивает столбец со значением измеренного сигнала.
        /// </summary>
        public virtual void SetMeasuringColumn()
        {}

        /// <summary>
        /// Настраивает столбец с кнопками фиксации калибровочных точек.
        /// </summary>
        public virtual void SetCheckpointColumn()
        {}

        /// <summary>
        /// Настраивает столбец с калибровочными параметрами.
        /// </summary>
        public virtual void SetCoefficientColumn()
        {}

        /// <summary>
        /// Настраивает столбец со статусами калибровочных параметров.
        /// </summary>
        public virtual void SetStatusColumn()
        {}

        /// <summary>
        /// Формирует строки таблицы измерительных каналов.
        /// </summary>
        public virtual void SetRows()
        {}

        /// <summary>
        /// Настраивает схему калибровки.
        /// </summary>
        public virtual void SetSchema()
        { }

        /// <summary>
        /// Настраивает журнал инструкций.
        /// </summary>
        public virtual void SetInstruction()
        {}
    }
}
