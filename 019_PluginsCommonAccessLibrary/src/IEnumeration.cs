using System.Collections.Generic;

namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий перечислимое поле
    /// </summary>
    public interface IEnumeration : ITypableValue
    {
        /// <summary>
        /// Перечисление
        /// </summary>
        Dictionary<int, string> Enumerations { get; }
        
        /// <summary>
        /// Выбранное значение
        /// </summary>
        KeyValuePair<int, string> SelectedValue { get; set; }
    }
}
