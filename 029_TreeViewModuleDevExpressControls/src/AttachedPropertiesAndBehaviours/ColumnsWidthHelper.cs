/*
 * Keeps every visible column of a tree list view the same width, filling its whole width, once the
 * attached UseCustomAutoWidth flag is set to true in markup. Setting the flag subscribes the view
 * to changes of its visible column set and of its ActualWidth, and also to its Loaded and Unloaded
 * events. Each change runs AdjustColumnsWidth. That method splits the view's width, less a fixed
 * padding, evenly across the visible columns. Setting the flag back to false removes all four
 * subscriptions.
 */
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid;

namespace TreeViewModule.DevExpressControls.AttachedPropertiesAndBehaviours
{
    public class ColumnsWidthHelper
    {
        /// <summary>
        /// Attached boolean that defaults to false; its change callback does all the wiring, so
        /// only a change of value has an effect and setting it to false again is what undoes it.
        /// </summary>
        public static readonly DependencyProperty UseCustomAutoWidthProperty = DependencyProperty.RegisterAttached("UseCustomAutoWidth", typeof(Boolean), typeof(ColumnsWidthHelper), new UIPropertyMetadata(false, UseCustomAutoWidthPropertyChanged));

        public static bool GetUseCustomAutoWidth(DependencyObject obj)
        {
            return (bool)obj.GetValue(UseCustomAutoWidthProperty);
        }

        public static void SetUseCustomAutoWidth(DependencyObject obj, bool value)
        {
            obj.SetValue(UseCustomAutoWidthProperty, value);
        }

        /// <summary>
        /// Runs on every value change of the attached flag; the added and removed handlers are
        /// static methods, so the same delegates can be removed later.
        /// </summary>
        static void UseCustomAutoWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The descriptor keeps the view referenced while both handlers are attached, so
                // they are removed when the view unloads and added again when it loads, which also
                // recomputes the widths for changes missed while unloaded.
                DependencyPropertyDescriptor.FromProperty(GridViewBase.VisibleColumnsProperty, typeof(TableView)).AddValueChanged(sender, VisibleColumnsChanged);
                DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(TableView)).AddValueChanged(sender, ActualWidthChanged);
                var element = sender as FrameworkElement;
                if (element != null)
                {
                    element.Unloaded += View_Unloaded;
                    element.Loaded += View_Loaded;
                }
            }
            else
            {
                DependencyPropertyDescriptor.FromProperty(GridViewBase.VisibleColumnsProperty, typeof(TableView)).RemoveValueChanged(sender, VisibleColumnsChanged);
                DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(TableView)).RemoveValueChanged(sender, ActualWidthChanged);
                var element = sender as FrameworkElement;
                if (element != null)
                {
                    element.Unloaded -= View_Unloaded;
                    element.Loaded -= View_Loaded;
                }
            }
        }

        private static void View_Unloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(GridViewBase.VisibleColumnsProperty, typeof(TableView)).RemoveValueChanged(sender, VisibleColumnsChanged);
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(TableView)).RemoveValueChanged(sender, ActualWidthChanged);
        }

        /// <summary>
        /// Removes both value-changed handlers before adding them again, because the
        /// property-changed callback has already added them once; without this a view would get
        /// duplicate handlers and recompute the widths several times per change.
        /// </summary>
        private static void View_Loaded(object sender, RoutedEventArgs e)
        {
            View_Unloaded(sender, e);
            DependencyPropertyDescriptor.FromProperty(GridViewBase.VisibleColumnsProperty, typeof(TableView)).AddValueChanged(sender, VisibleColumnsChanged);
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(TableView)).AddValueChanged(sender, ActualWidthChanged);
            AdjustColumnsWidth((TreeListView)sender);
        }

        private static void VisibleColumnsChanged(object sender, EventArgs e)
        {
            AdjustColumnsWidth((TreeListView)sender);
        }

        private static void ActualWidthChanged(object sender, EventArgs e)
        {
            AdjustColumnsWidth((TreeListView)sender);
        }

        private static void AdjustColumnsWidth(TreeListView view)
        {
            // With no visible columns there is nothing to size, and returning here also avoids
            // dividing by zero.
            if (view.VisibleColumns.Count < 1)
            {
                return;
            }
            var paddingWidth = 46;
            // Example: ActualWidth 646 with 3 visible columns gives (646 - 46) / 3 = 200 for each
            // column.
            var realWidthForColumn = (view.ActualWidth - paddingWidth) / view.VisibleColumns.Count;
            foreach (var column in view.VisibleColumns)
            {
                // A column never goes below its MinWidth; with MinWidth 250 and a share of 200 the
                // column gets 250, so the total can then exceed the view's width.
                column.Width = realWidthForColumn > column.MinWidth
                    ? realWidthForColumn
                    : (GridColumnWidth)(column.MinWidth);
            }
        }
    }
}
