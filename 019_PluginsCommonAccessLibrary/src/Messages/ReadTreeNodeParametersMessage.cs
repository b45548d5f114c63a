/*
 * Wraps a list of parameter node identifiers; its content matches the other parameter messages, so
 * the type is what counts.
 */
using System.Collections.Generic;

namespace PluginsCommonAccessLibrary.Messages
{
    public class ReadTreeNodeParametersMessage : BaseOperateTreeNodeMessage
    {
        #region Public Methods
        public ReadTreeNodeParametersMessage(List<object> treeNodeParametersGuids)
        {
            // Keeps the caller's list, not a copy.
            ItemsGuids = treeNodeParametersGuids;
        }
        #endregion
    }
}
