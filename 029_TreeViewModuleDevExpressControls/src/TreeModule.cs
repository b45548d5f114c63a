using System.ComponentModel.Composition;
using PluginsCommonAccessLibrary;
using TreeViewModule.DevExpressControls.TreeStructures;
using TreeViewModule.DevExpressControls.ViewModels;
using TreeViewModule.DevExpressControls.Views;

namespace TreeViewModule.DevExpressControls
{
    /// <summary>
    /// The parameter-tree plug-in, found by the configurer's MEF catalogue in its Plugins folder:
    /// each view is a tree grid over its own model.
    /// </summary>
    [Export(typeof(ITreeViewModule))]
    public class TreeModule : ITreeViewModule
    {
        public ITreeView CreateView()
        {
            return new ParameterTreeView(CreateViewModel());
        }

        public static TreeViewModel CreateViewModel()
        {
            return new TreeViewModel(new TreeMerger(), new TreeViewModelFactory());
        }
    }
}
