/*
 * Flattens each input tree into a dictionary keyed by a hash of each node's path, then intersects
 * those dictionaries. Only nodes found at the same path in every tree, with types that pass
 * CompareType against each other, survive. Each result element is one merged node: the matching
 * FlatTreeNode from each tree, in input order. Node ids come from a counter that is not reset
 * between trees or Merge calls on one instance. Merged groups carry the id and parent id of their
 * first tree's node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PluginsCommonAccessLibrary;

namespace TreeViewModule.DevExpressControls.TreeStructures
{
    public class TreeMerger : ITreeMerger
    {
        /// <summary>
        /// Example: a root child A with one child, followed by a sibling B, gives A the id 1, its
        /// child 2, and B 3.
        /// </summary>
        private int _currentNodeId = 1;
        /// <summary>
        /// Counts repeats of a path plus name within one tree, reset for each tree, so a duplicate
        /// sibling gets a suffix of 1, 2 and so on and still lines up with its counterpart in
        /// another tree only if both trees repeat it in the same order.
        /// </summary>
        private readonly Dictionary<string, int> _repeatOccurences = new Dictionary<string, int>();

        public IEnumerable<IEnumerable<FlatTreeNode>> Merge(IEnumerable<ITreeNode> trees)
        {
            List<Dictionary<int, FlatTreeNode>> hashedTreeNodes = trees.Select(ToHashList).ToList();

            return ToSingleList(hashedTreeNodes);
        }

        private Dictionary<int, FlatTreeNode> ToHashList(ITreeNode treeRoot)
        {
            _repeatOccurences.Clear();
            // The root is stored under a fixed key with id 0 and parent -1, so every tree's root
            // lands in the same group and top-level nodes take 0 as their parent id.
            Dictionary<int, FlatTreeNode> flatTreeMergeList =
                new Dictionary<int, FlatTreeNode>()
                {
                    { "TreeRootHash".GetHashCode(), new FlatTreeNode(0, -1, treeRoot)}
                };

            foreach (var child in treeRoot.Children)
            {
                GetHashedFlatNode(flatTreeMergeList, child, "", 0, _currentNodeId);
                _currentNodeId++;
            }

            return flatTreeMergeList;
        }

        private void GetHashedFlatNode(Dictionary<int, FlatTreeNode> dict, ITreeNode node, string parentsNames, int parentId, int currentId)
        {
            // The path is the concatenated names of the ancestors below the root. So a node B with
            // template T under a top-level A is keyed by the hash of ABT.
            var key = (parentsNames + node.Name + node.DataTemplate).GetHashCode();

            if (!dict.ContainsKey(key))
            {
                dict[key] = new FlatTreeNode(currentId, parentId, node);
            }
            else
            {
                if (_repeatOccurences.ContainsKey(parentsNames + node.Name))
                {
                    _repeatOccurences[parentsNames + node.Name] = _repeatOccurences[parentsNames + node.Name] + 1;
                }
                else
                {
                    _repeatOccurences[parentsNames + node.Name] = 1;
                }

                // Later duplicates are stored under the key plus a repeat count. For example, a
                // third X with template T under A is stored under the hash of AXT2.
                dict[(parentsNames + node.Name + node.DataTemplate + _repeatOccurences[parentsNames + node.Name]).GetHashCode()] = new FlatTreeNode(currentId, parentId, node);
            }

            foreach (var child in node.Children)
            {
                _currentNodeId++;
                GetHashedFlatNode(dict, child, parentsNames + node.Name, currentId, _currentNodeId);
            }
        }

        private IEnumerable<IEnumerable<FlatTreeNode>> ToSingleList(IEnumerable<Dictionary<int, FlatTreeNode>> hashedTrees)
        {
            var trees = (hashedTrees as IList<Dictionary<int, FlatTreeNode>>) ?? hashedTrees.ToList();
            var tree = trees.SelectMany(d => d)
                .GroupBy(kvp => kvp.Key, (key, kvps) => new
                {
                    Key = key,
                    Value = kvps.Select(kvp => kvp.Value)
                        .Where(tn => kvps.Count() == trees.Count && CompareNodesValueType(tn.Node, kvps.Select(kvp=>kvp.Value.Node))),
                })
                .Select(kvp => kvp.Value)
                .Where(node => node != null && node.Any());

            var flatTreeNodes = tree as IEnumerable<FlatTreeNode>[] ?? tree.ToArray();
            var existingNodesIds =
                flatTreeNodes.Select(node => node.FirstOrDefault()?.Id).Where(val => val.HasValue).Select(val => val.Value).ToArray();

            if (existingNodesIds.Length == 0) return flatTreeNodes;
            // A group stays only when its first node's parent id belongs to a group that survived
            // the intersection. The root group, whose parent is -1, is dropped here, which leaves
            // top-level nodes pointing at parent 0.
            return flatTreeNodes.Where(node => existingNodesIds.Contains(node.First().ParentId));
        }

        private bool CompareNodesValueType(ITreeNode node, IEnumerable<ITreeNode> otherNodes)
        {
            return otherNodes.All(otherNode=>otherNode.CompareType(node));
        }
    }
}
