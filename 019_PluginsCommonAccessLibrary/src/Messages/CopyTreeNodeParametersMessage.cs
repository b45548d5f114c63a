/*
 * Wraps a list of parameter node identifiers; only the class type sets it apart from its sibling
 * messages.
 */
using System.Collections.Generic;

namespace PluginsCommonAccessLibrary.Messages
{
    public class CopyTreeNodeParametersMessage : BaseOperateTreeNodeMessage
    {
        #region Public Methods
        public CopyTreeNodeParametersMessage(List<object> treeNodeParametersGuids)
        {
            // Keeps the caller's list itself, not a copy; null passes through.
            ItemsGuids = treeNodeParametersGuids;
        }
        #endregion
    }
}
