/*
 * Behavior that filters a tree list control down to rows whose IsVisible field is true while
 * attached, and removes that filter when detached.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace TreeViewModule.DevExpressControls.AttachedPropertiesAndBehaviours
{
    public class IsVisibleBehavior : Behavior<TreeListControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.FilterCriteria = DevExpress.Data.Filtering.CriteriaOperator.Parse("IsVisible = True");
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Setting the criteria to null drops the filter, so every row is shown again.
            this.AssociatedObject.FilterCriteria = null;
        }
    }
}
