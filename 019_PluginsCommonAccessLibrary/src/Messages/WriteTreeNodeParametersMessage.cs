/*
 * Wraps a list of parameter node identifiers; only its type separates it from the read, copy and
 * paste messages.
 */
using System.Collections.Generic;

namespace PluginsCommonAccessLibrary.Messages
{
    public class WriteTreeNodeParametersMessage : BaseOperateTreeNodeMessage
    {
        #region Public Methods
        public WriteTreeNodeParametersMessage(List<object> treeNodeParametersGuids)
        {
            // Keeps the caller's list itself.
            ItemsGuids = treeNodeParametersGuids;
        }
        #endregion
    }
}
