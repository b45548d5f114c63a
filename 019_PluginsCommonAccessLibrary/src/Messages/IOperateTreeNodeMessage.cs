using System.Collections.Generic;

namespace PluginsCommonAccessLibrary.Messages
{
    /// <summary>
    /// Интерфейс, описывающий сообщение пересылки
    /// </summary>
    public interface IOperateTreeNodeMessage
    {
        /// <summary>
        /// Guid'ы узлов
        /// </summary>
        List<object> ItemsGuids { get; set; }
    }
}
