namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Интерфейс, описывающий каталог (группу узлов) дерева
    /// </summary>
    public interface ITreeNodeCatalog : ITreeNode
    {
    }
}
