/*
 * Gives the view two actions that collapse or expand all tree nodes of the selected device. The
 * constructor subscribes to DeviceSelectionChangedMessage on the default messenger, and each
 * message replaces the stored selection. The actions then work on whatever selection arrived last.
 * They act only through the first selected device's ExpandCollapseService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;

namespace FenleLix.ViewModels.ExpandCollapseTreeNodesViewModels
{
    [POCOViewModel]
    public class ExpandCollapseTreeNodesViewModel
    {
        public MainWindowViewModel ParentViewModel { get; set; }
        /// <summary>
        /// Empty until the first selection message, and then CollapseAllNodes and ExpandAllNodes
        /// do nothing.
        /// </summary>
        private IEnumerable<DeviceViewModel> SelectedDevices { get; set; } = Enumerable.Empty<DeviceViewModel>();
        
        /// <summary>
        /// Each get returns a new delegate bound to the private method, which the view can invoke
        /// directly.
        /// </summary>
        public Action CollapseAllNodesAction => CollapseAllNodes;
        
        public Action ExpandAllNodesAction => ExpandAllNodes;
        
        public ExpandCollapseTreeNodesViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // The registration holds this instance as recipient, so selection changes are tracked
            // for as long as it stays registered.
            Messenger.Default.Register<DeviceSelectionChangedMessage>(this, OnDeviceSelectionChangedMessage);
        }

        public static ExpandCollapseTreeNodesViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new ExpandCollapseTreeNodesViewModel(parentViewModel));
        }
        private void OnDeviceSelectionChangedMessage(DeviceSelectionChangedMessage message)
        {
            SelectedDevices = message.Devices;
        }
        private void CollapseAllNodes()
        {
            // Null-conditional access makes an empty selection a no-op. With several devices
            // selected, only the first one's tree is collapsed.
            SelectedDevices.FirstOrDefault()?.ExpandCollapseService.CollapseAllNodes(); 
        }

        private void ExpandAllNodes()
        {
            // Same rule as collapsing: only the first selected device is expanded, and an empty
            // selection does nothing.
            SelectedDevices.FirstOrDefault()?.ExpandCollapseService.ExpandAllNodes(); 
        }
    }
}
