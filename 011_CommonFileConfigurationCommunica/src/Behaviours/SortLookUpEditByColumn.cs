/*
 * Groups the grid inside a DevExpress LookUpEdit popup by the column named in FieldName, each time
 * the popup opens. Attaching subscribes to PopupOpened and detaching unsubscribes, so grouping
 * happens only while the behavior is attached.
 */
using System;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.LookUp;
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows;

namespace CommonFileConfigurationCommunication.Behaviours
{
    public class SortLookUpEditByColumn : Behavior<LookUpEdit>
    {
        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string when no column name is set.
        /// </summary>
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register("FieldName", typeof(string), typeof(SortLookUpEditByColumn), new PropertyMetadata(""));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PopupOpened += OnLookUpPopupOpened;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PopupOpened -= OnLookUpPopupOpened;
        }

        private void OnLookUpPopupOpened(object sender, RoutedEventArgs routedEventArgs)
        {
            var grid = AssociatedObject.GetGridControl();
            try
            {
                // The grid can be null when the popup has not built one, and then grouping is
                // skipped; a NullReferenceException from grouping is written to standard error
                // instead of escaping the event.
                grid?.GroupBy(FieldName);
            }
            catch (NullReferenceException exception)
            {
                Console.Error.WriteLine(exception);
                Console.Error.WriteLine(exception.Message);
            }
        }
    }
}
