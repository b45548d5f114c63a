/*
 * Base for the node messages: it holds the list of node identifiers that every subclass fills in
 * its constructor.
 */
using System.Collections.Generic;

namespace PluginsCommonAccessLibrary.Messages
{
    /// <summary>
    /// Сообщение
    /// </summary>
    public abstract class BaseOperateTreeNodeMessage:IOperateTreeNodeMessage
    {
        /// <summary>
        /// Guid'ы узлов
        /// </summary>
        public List<object> ItemsGuids
        {
            // No null, empty or duplicate checks; any list is stored as given.
            get;
            set;
        }
    }
}
