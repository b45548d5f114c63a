/*
 * Turns key presses on a device ListBoxEdit into messenger messages. Ctrl+C sends a copy message
 * for a single selected device, Ctrl+V sends a paste message for all selected items, and F4 sends
 * an update-parameters-tree message for the first selected item. The key event is never marked
 * handled, so the list still receives the keys.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using FenleLix.Messages;
using FenleLix.ViewModels;
using System.Linq;
using System.Windows.Input;

namespace FenleLix.InfrastructureLayer.Details.Behaviors
{
    public class KeyGestureBehavior : Behavior<ListBoxEdit>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The bitmask test passes whenever Control is among the held modifiers, so
            // Ctrl+Shift+C also counts.
            if (e?.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                if((sender as ListBoxEdit)?.SelectedItem == null)
                    return;

                // Copy is skipped when more than one item is selected, so it fires only with
                // exactly one.
                if (((ListBoxEdit) sender).SelectedItems?.Count > 1)
                    return;

                var selectedDeviceItem = ((ListBoxEdit) sender).SelectedItem;
                Messenger.Default.Send(new DeviceCopyMessage(selectedDeviceItem as DeviceViewModel));
            }
            else if (e?.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                if ((sender as ListBoxEdit)?.SelectedItems == null)
                    return;
                
                // Items that are not DeviceViewModel become null entries, so the list keeps one
                // entry per selected item.
                var deviceViewModels = ((ListBoxEdit) sender).SelectedItems.Select(item => item as DeviceViewModel).ToList();
                Messenger.Default.Send(new DevicePasteMessage(deviceViewModels));
            }
            else if (e?.Key == Key.F4)
            {
                if ((sender as ListBoxEdit)?.SelectedItems == null)
                    return;

                var deviceViewModels = ((ListBoxEdit)sender).SelectedItems.Select(item => item as DeviceViewModel).ToList();
                // An empty selection makes FirstOrDefault return null, and the message is still
                // sent with a null device.
                Messenger.Default.Send(new DeviceUpdateParametersTreeMessage(deviceViewModels.FirstOrDefault()));
            }
        }
    }
}
