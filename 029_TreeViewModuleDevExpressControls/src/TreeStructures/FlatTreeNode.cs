using PluginsCommonAccessLibrary;

namespace TreeViewModule.DevExpressControls.TreeStructures
{
    /// <summary>
    /// A tree node with the row id and parent row id the merger gave it.
    /// </summary>
    public class FlatTreeNode
    {
        public FlatTreeNode(int id, int parentId, ITreeNode node)
        {
            Id = id;
            ParentId = parentId;
            Node = node;
        }

        public int Id { get; }
        public int ParentId { get; }
        public ITreeNode Node { get; }
    }
}
