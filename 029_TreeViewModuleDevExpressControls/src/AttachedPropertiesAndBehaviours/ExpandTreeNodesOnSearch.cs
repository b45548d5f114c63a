/*
 * Behavior for a tree list control that expands every node left visible by a search. It expands
 * them each time the control's filter changes while the view has a non-blank search string. It
 * walks the node tree from the view's top-level nodes. Each node that is not filtered out gets
 * IsExpanded set to true.
 */
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace TreeViewModule.DevExpressControls.AttachedPropertiesAndBehaviours
{
    public class ExpandTreeNodesOnSearch : Behavior<TreeListControl>               
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.FilterChanged += OnTreeFilterChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.FilterChanged -= OnTreeFilterChanged;
        }

        private void OnTreeFilterChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            // With a blank search string no nodes are expanded, so clearing the search leaves the
            // expansion state unchanged.
            if (string.IsNullOrWhiteSpace(this.AssociatedObject.View.SearchString))
            {
                return;
            }
            var iterator = new TreeListNodeIterator(this.AssociatedObject.View.Nodes, true);
            while (iterator.MoveNext())
            {
                if (!iterator.Current.IsFiltered)
                {
                    iterator.Current.IsExpanded = true;
                } 
            }

        }
    }
}
