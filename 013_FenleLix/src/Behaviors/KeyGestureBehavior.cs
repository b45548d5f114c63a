/*
 * Turns Ctrl+C, Ctrl+V and F4 presses in a DevExpress ListBoxEdit into messages broadcast through
 * the default Messenger, so receivers act on the selected devices without holding a reference to
 * the control. The handler is hooked to PreviewKeyDown when the behavior attaches and unhooked
 * when it detaches.
 */
using System.Linq;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using FenleLix.Messages;
using FenleLix.ViewModels;

namespace FenleLix.Behaviors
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
            // Copy sends a message only when exactly one item is selected; an empty or multiple
            // selection is ignored. An item that is not a DeviceViewModel is sent as null.
            if (e?.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if ((sender as ListBoxEdit)?.SelectedItem == null) return;
                if ((sender as ListBoxEdit)?.SelectedItems != null)
                    if ((sender as ListBoxEdit)?.SelectedItems.Count > 1) return;

                var selectedDevice = ((ListBoxEdit) sender).SelectedItem;

                Messenger.Default.Send(new DeviceCopyMessage(selectedDevice as DeviceViewModel));
            }

            if (e?.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if ((sender as ListBoxEdit)?.SelectedItems == null) return;

                var targetGroup = ((ListBoxEdit) sender).SelectedItems;

                // Paste targets every selected item, and any item that is not a DeviceViewModel
                // becomes null in the list.
                Messenger.Default.Send(new DevicePasteMessage(targetGroup.Select(item => item as DeviceViewModel).ToList()));
            }

            if (e?.Key == Key.F4)
            {
                if ((sender as ListBoxEdit)?.SelectedItems == null) return;

                var targetGroup = ((ListBoxEdit) sender).SelectedItems;

                // F4 sends only the first selected item, or null when the selection is empty.
                Messenger.Default.Send(new DeviceUpdateParametersTreeMessage(targetGroup.Select(item => item as DeviceViewModel).ToList().FirstOrDefault()));
            }
        }
    }
}
