/*
 * Behavior for a combo box in an editable grid cell that writes the chosen enumeration entry back
 * to the row's parameter view model. It reacts only when exactly one item of type
 * KeyValuePair<int, string> is selected. It then reaches the row through the cell's
 * EditGridCellData data context. A cloned enumeration that holds the new selection replaces the
 * row's Value.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;
using PluginsCommonAccessLibrary;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.AttachedPropertiesAndBehaviours
{
    public class EnumerationSelectionChanged : Behavior<ComboBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectionChanged += AssociatedObjectOnSelectionChanged;
        }

        private void AssociatedObjectOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change that adds zero items, such as clearing the selection, or that
            // adds several items is ignored.
            if (e.AddedItems.Count == 1)
            {
                var senderCombobox = sender as ComboBox;
                if (senderCombobox != null)
                {
                    var addedItem = e.AddedItems[0];
                    if (addedItem is KeyValuePair<int, string>)
                    {
                        var comboboxEnumElement = (KeyValuePair<int, string>)addedItem;
                        var datacontextOfCombobox = senderCombobox.DataContext as EditGridCellData;

                        // Each step of this chain uses null-conditional access, so a cell without
                        // grid data, or a row that is not a TreeNodeParameterViewModel, ends with
                        // iEnum as null and nothing is written.
                        var rowData = datacontextOfCombobox?.RowData.Row as TreeNodeParameterViewModel;
                        var iEnum = rowData?.Value as IEnumeration;

                        if (iEnum != null)
                        {
                            // The row gets a new enumeration object instead of the existing one
                            // being changed in place, so assigning Value hands it a different
                            // instance.
                            var newIenum = (IEnumeration) iEnum.Clone();
                            newIenum.SelectedValue = comboboxEnumElement;

                            // Compares the string part of the old and new selected pairs; picking
                            // an entry whose text matches the current selection leaves Value as it
                            // is.
                            if (((IEnumeration)rowData.Value).SelectedValue.Value != newIenum.SelectedValue.Value)
                            {
                                rowData.Value = newIenum;
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.SelectionChanged -= AssociatedObjectOnSelectionChanged;
        }
    }
}
