using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.ViewModels.ToolbarGridViewModels
{
    /// <summary>
    /// Common state for toolbar items; visible and enabled by default.
    /// </summary>
    [POCOViewModel]
    public abstract class ToolItemViewModel
    {

        /// <summary>
        /// Заголовок кнопки
        /// </summary>
        public virtual string Title { get; set; }

        /// <summary> Подсказка кнопки </summary>
        public virtual string Tooltip { get; set; }

        /// <summary> Видимость кнопки </summary>
        public virtual bool IsVisible { get; set; } = true;

        /// <summary> Доступность кнопки </summary>
        public virtual bool IsEnabled { get; set; } = true;
    }
}
