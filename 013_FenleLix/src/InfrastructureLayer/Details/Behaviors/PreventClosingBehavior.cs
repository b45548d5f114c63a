/*
 * Cancels a DXWindow's close while the view model behind its content reports AllowClose as false.
 * That view model is the content's DataContext if it implements IAllowCloseViewModel. Otherwise it
 * is the FirmwareUpdateContentControl of a FirmwareUpdaterViewModel DataContext.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using System.ComponentModel;
using System.Windows;

namespace FenleLix.InfrastructureLayer.Details.Behaviors
{
    public class PreventClosingBehavior : Behavior<DXWindow>
    {
        private DXWindow AssociatedWindow
        {
            get
            {
                return AssociatedObject;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedWindow.Closing += OnClosing;
        }

        protected override void OnDetaching()
        {
            AssociatedWindow.Closing -= OnClosing;

            base.OnDetaching();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            var frameworkElement = AssociatedWindow.Content as FrameworkElement;
            var allowCloseViewModel = frameworkElement?.DataContext as IAllowCloseViewModel ??
                                      (frameworkElement?.DataContext as FirmwareUpdaterViewModel)?.FirmwareUpdateContentControl;

            // With no such view model, for example when the content is not a FrameworkElement, the
            // close goes ahead.
            if(allowCloseViewModel == null)
                return;

            // Setting Cancel keeps the window open; nothing here sets it back to false.
            if (!allowCloseViewModel.AllowClose)
            {
                e.Cancel = true;
            }
        }
    }
}
