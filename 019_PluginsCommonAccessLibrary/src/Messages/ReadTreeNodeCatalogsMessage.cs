/*
 * Wraps a list of catalog node identifiers; its content matches the other catalog messages, so the
 * type is what counts.
 */
using System.Collections.Generic;

namespace PluginsCommonAccessLibrary.Messages
{
    public class ReadTreeNodeCatalogsMessage : BaseOperateTreeNodeMessage
    {
        #region Public Methods
        public ReadTreeNodeCatalogsMessage(List<object> treeNodeCatalogsGuids)
        {
            // Keeps the caller's list, not a copy.
            ItemsGuids = treeNodeCatalogsGuids;
        }
        #endregion
    }
}
