/*
 * Freezable that picks up the data context of the place where it is declared, so markup that has
 * no data context of its own can reach that context through this object's DataContext property.
 * When IsSynchronizedWithCurrentItem is set, which the constructor does by default, a collection
 * context is replaced by the current item of its default view.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace TreeViewModule.DevExpressControls.Converters
{
    public class DataContextSpy : Freezable
    {
        public DataContextSpy()
        {
            // A Binding with no path or source binds DataContext to the inherited data context
            // itself.
            BindingOperations.SetBinding(this, DataContextProperty, new Binding());
            IsSynchronizedWithCurrentItem = true;
        }

        public bool IsSynchronizedWithCurrentItem { get; set; }

        /// <summary>
        /// Reuses FrameworkElement's DataContext property; the coerce callback is what swaps a
        /// collection for its current item.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
            FrameworkElement.DataContextProperty.AddOwner(
                typeof(DataContextSpy), new PropertyMetadata(null, null, OnCoerceDataContext));

        private static object OnCoerceDataContext(DependencyObject depObj, object value)
        {
            var spy = depObj as DataContextSpy;
            if (spy == null)
            {
                return value;
            }
            // CollectionViewSource.GetDefaultView returns null for values that are not
            // collections, so ordinary objects pass through unchanged.
            if (spy.IsSynchronizedWithCurrentItem)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(value);
                if (view != null)
                {
                    return view.CurrentItem;
                }
            }
            return value;
        }

        public object DataContext
        {
            get { return this.GetValue(DataContextProperty); }
            set { this.SetValue(DataContextProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            // Cloning and freezing copies of the spy is not supported.
            throw new NotSupportedException();
        }
    }
}
