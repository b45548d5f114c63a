using System.Collections.Generic;
using PluginsCommonAccessLibrary;

namespace TreeViewModule.DevExpressControls.TreeStructures
{
    /// <summary>
    /// Merges several trees into groups of nodes standing at the same place in each tree.
    /// </summary>
    public interface ITreeMerger
    {
        IEnumerable<IEnumerable<FlatTreeNode>> Merge(IEnumerable<ITreeNode> trees);
    }
}
