/*
 * Turns the merged node groups from the tree merger into a flat observable list of view models,
 * one per group, linked to their parents by id. The first node of a group decides its kind and
 * supplies its id, name and template. The whole group is passed on so the view model can cover
 * every tree at once. Context menus are merged too: only commands offered by every node in the
 * group appear, and each one runs on all of those nodes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Mvvm;
using PluginsCommonAccessLibrary;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.TreeStructures
{
    public class TreeViewModelFactory
    {
        public ObservableCollection<TreeNodeViewModel> CreateTreeViewModel(IEnumerable<IEnumerable<FlatTreeNode>> tree, bool areAttributesVisible)
        {
            var treeViewModel = new ObservableCollection<TreeNodeViewModel>();
            // Holds the view models built so far, keyed by id, so that parents can be resolved.
            var viewModels = new Dictionary<int, TreeNodeViewModel>();

            foreach (var comNode in tree)
            { 
                var flatComNode = (comNode as IList<FlatTreeNode>) ?? comNode.ToList();
                
                var startNode = flatComNode.FirstOrDefault();
                
                if (startNode == null) continue;
                
                var contextMenu = CommandMerger(flatComNode);

                TreeNodeViewModel parent = null;
                // A parent is found only if its group came earlier in the sequence. Otherwise
                // parent stays null, as it does for top-level nodes, whose root group is not in
                // the input.
                viewModels.TryGetValue(startNode.ParentId, out parent);

                // Catalog nodes become a plain TreeNodeViewModel, parameters become the parameter
                // view model, and any other node becomes an attribute view model. All kinds go
                // into the same flat list.
                if (startNode.Node is ITreeNodeCatalog)
                {
                    var categorie = new TreeNodeViewModel(startNode.Id, startNode.ParentId,
                        startNode.Node.Guid, startNode.Node.Name, startNode.Node.DataTemplate, 
                        flatComNode.Select(n=>n.Node as ITreeNodeCatalog),
                        parent, contextMenu);
                    
                    treeViewModel.Add(categorie);
                    viewModels[startNode.Id] = categorie;
                }
                else if (startNode.Node is ITreeNodeParameter)
                {
                    var parameter = new TreeNodeParameterViewModel(startNode.Id, startNode.ParentId, 
                        startNode.Node.Guid, startNode.Node.Name, startNode.Node.DataTemplate, 
                        flatComNode.Select(n => n.Node as ITreeNodeParameter),
                        parent, areAttributesVisible, contextMenu);

                    treeViewModel.Add(parameter);
                    viewModels[startNode.Id] = parameter;
                }
                else
                {
                    var attribute = new TreeNodeAttributeViewModel(startNode.Id, startNode.ParentId, 
                        startNode.Node.Name, startNode.Node.DataTemplate,
                        flatComNode.Select(n => n.Node as ITreeNodeAttribute), 
                        parent, areAttributesVisible, contextMenu);

                    treeViewModel.Add(attribute);
                    viewModels[startNode.Id] = attribute;
                }
            }

            return treeViewModel;
        }

        private IEnumerable<ContextMenuViewModel> CommandMerger(IEnumerable<FlatTreeNode> combinedNode)
        {
            var mergedCommands = new List<ContextMenuViewModel>();
            var flatTreeNodes = combinedNode as FlatTreeNode[] ?? combinedNode.ToArray();

            // A title is kept only if it occurs as often as there are nodes. Example: with three
            // nodes, a title offered by all three counts 3 and stays, while one offered by only
            // two is dropped.
            var validCommands = flatTreeNodes
                .SelectMany(node => node.Node.ContextCommand)
                .GroupBy(com => com.Title)
                .Where(com => com.Count() == flatTreeNodes.Count());

            foreach (var command in validCommands)
            {
                // When the group's first command has no command, icon or key gesture, the entry is
                // built from two empty strings and carries no command.
                if (command.First().Command == null && command.First().Icon == null && command.First().KeyGesture == null)
                {
                    mergedCommands.Add(new ContextMenuViewModel(string.Empty,string.Empty));
                    continue;
                }

                // Title, tooltip, icon and key gesture come from the first command. Executing runs
                // every underlying command in turn, and the item can execute only while all of
                // them can.
                var cmenu =
                    new ContextMenuViewModel(command.Key, command.First().Tooltip,
                        new DelegateCommand(() =>
                        {
                            foreach (var y in command)
                            {
                                y.Command.Execute(null);
                            }
                        }, () => command.All(com => com.Command.CanExecute(null))),
                        command.First().Icon, command.First().KeyGesture);

                mergedCommands.Add(cmenu);
            }

            return mergedCommands;
        }
    }
}
