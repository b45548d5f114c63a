/*
 * Service that expands or collapses every node of a tree list view when called through
 * IExpandCollapseService. The view comes from the bindable GridControl property, or from the
 * object the service is attached to when that property is null. Each call is run through the
 * service's dispatcher at DataBind priority.
 */
using System;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;
using PluginsCommonAccessLibrary;
using System.Windows;
using System.Windows.Threading;

namespace TreeViewModule.DevExpressControls.AttachedPropertiesAndBehaviours
{
    public class ExpandCollapseService : ServiceBase, IExpandCollapseService
    {
        public static readonly DependencyProperty GridControlProperty =
            DependencyProperty.Register(
                "GridControl",
                typeof(TreeListView),
                typeof(ExpandCollapseService),
                new PropertyMetadata(null));

        public TreeListView GridControl
        {
            get { return (TreeListView)GetValue(GridControlProperty); }
            set { SetValue(GridControlProperty, value); }
        }

        /// <summary>
        /// The explicitly bound view wins; without one, the associated object is used only if it is
        /// a TreeListView, otherwise the result is null.
        /// </summary>
        protected TreeListView ActualGridControl => GridControl ?? AssociatedObject as TreeListView;

        public void ExpandAllNodes()
        {
            // Dispatcher.Invoke is synchronous: the caller waits until the work has run on the UI
            // thread at DataBind priority.
            Dispatcher.Invoke(
                new Action(() =>
                {
                    if (ActualGridControl != null)
                    {
                        ActualGridControl.ExpandAllNodes();
                        // After expanding, row handle 0, the first row, is focused.
                        ActualGridControl.FocusedRowHandle = 0;
                    }
                }), DispatcherPriority.DataBind);
        }

        public void CollapseAllNodes()
        {
            Dispatcher.Invoke(new Action(() =>
                              {
                                  // Does nothing when no view could be resolved.
                                  ActualGridControl?.CollapseAllNodes();
                              }), DispatcherPriority.DataBind);
        }
    }
}
