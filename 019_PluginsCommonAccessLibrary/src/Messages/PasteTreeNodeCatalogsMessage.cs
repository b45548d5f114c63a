/*
 * Wraps a list of catalog node identifiers; receivers can tell it apart from the copy message only
 * by its type.
 */
using System.Collections.Generic;

namespace PluginsCommonAccessLibrary.Messages
{
    public class PasteTreeNodeCatalogsMessage : BaseOperateTreeNodeMessage
    {
        #region Public Methods
        public PasteTreeNodeCatalogsMessage(List<object> treeNodeCatalogsGuids)
        {
            // Keeps the caller's list itself; null passes through.
            ItemsGuids = treeNodeCatalogsGuids;
        }
        #endregion
    }
}
