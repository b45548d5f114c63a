/*
 * Lets the user choose which of the given devices take part in a firmware update, then hands the
 * checked ones to the wizard's progress step. Each incoming DeviceViewModel is wrapped in a
 * checked DeviceToUpdate entry. The collection's change handler hooks every entry's
 * PropertyChanged, so ticking or unticking any entry recomputes IsReadyForLoading. Load and Cancel
 * are the two exits: Load advances the wizard with the firmware update data given at creation, and
 * Cancel closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.ApplicationLayer.FirmwareUpdateData;
using FenleLix.FirmwareAutoUpdateModels;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using UIThemes;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareDevicesSelectionViewModel : BaseFirmwareUpdateViewModel
    {
        private readonly FirmwareUpdaterWizard _firmwareUpdaterWizard;
        private readonly IFirmwareUpdateData _firmwareUpdateData;
        private bool _isReadyForLoading;

        public Bitmap Exclamation => Icons32Pixel.Exclamation;

        /// <summary>
        /// True while at least one entry is checked; the setter raises the change notification
        /// itself so bindings see every recompute.
        /// </summary>
        public virtual bool IsReadyForLoading
        {
            get { return _isReadyForLoading; }
            set
            {
                _isReadyForLoading = value;
                this.RaisePropertyChanged(vm => vm.IsReadyForLoading);
            }
        }

        public virtual ObservableCollection<DeviceToUpdate> DevicesToUpdate { get; set; }

        protected FirmwareDevicesSelectionViewModel(
            FirmwareUpdaterWizard firmwareUpdaterWizard,
            FirmwareUpdaterViewModel parentViewModel,
            IReadOnlyList<DeviceViewModel> devicesToUpdate, 
            IFirmwareUpdateData firmwareUpdateData)
        {
            // Both collaborators are required because Load uses them, so a null throws here rather
            // than later in Load.
            _firmwareUpdaterWizard = firmwareUpdaterWizard ?? throw new ArgumentNullException(nameof(firmwareUpdaterWizard));
            _firmwareUpdateData = firmwareUpdateData ?? throw new ArgumentNullException(nameof(firmwareUpdateData));

            AllowClose = true;
            ParentViewModel = parentViewModel;
            Initialize(devicesToUpdate);
        }

        public static FirmwareDevicesSelectionViewModel Create(FirmwareUpdaterWizard firmwareUpdaterWizard, FirmwareUpdaterViewModel parentViewModel, IReadOnlyList<DeviceViewModel> devicesToUpdate, IFirmwareUpdateData firmwareUpdateData)
        {
            // Callers use this method because the constructor is protected; ViewModelSource
            // creates the POCO runtime type around it.
            return ViewModelSource.Create(() => new FirmwareDevicesSelectionViewModel(firmwareUpdaterWizard, parentViewModel, devicesToUpdate, firmwareUpdateData));
        }

        private void Initialize(IReadOnlyList<DeviceViewModel> devicesToUpdate)
        {
            DevicesToUpdate = new ObservableCollection<DeviceToUpdate>();
            // The handler is attached before any Add, so each entry added below gets its
            // PropertyChanged hooked; attaching it afterwards would leave the initial entries
            // untracked and readiness would stop following the checkboxes.
            DevicesToUpdate.CollectionChanged += OnCollectionChanged;
            foreach (DeviceViewModel device in devicesToUpdate)
            {
                DevicesToUpdate.Add(new DeviceToUpdate
                {
                    IsChecked = true,
                    DeviceInfo = DeviceInfoHelper.GetInfo(device),
                    DeviceViewModel = device
                });
            }
            // Every entry starts checked, so this is true unless devicesToUpdate was empty: two
            // devices give true, none gives false.
            IsReadyForLoading = DevicesToUpdate != null && DevicesToUpdate.Any(device => device.IsChecked);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items_CollectionChanged(e);
        }

        /// <summary>
        /// Keeps subscriptions in step with the collection by unhooking removed items and hooking
        /// added ones; items must implement INotifyPropertyChanged or the cast throws.
        /// </summary>
        private void Items_CollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= Item_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += Item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change on any entry re-evaluates readiness, so unchecking the last checked
        /// entry sets it to false.
        /// </summary>
        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IsReadyForLoading = DevicesToUpdate != null && DevicesToUpdate.Any(device => device.IsChecked);
        }

        public void Load()
        {
            // Only checked entries go forward, in collection order; with three entries and the
            // middle one unchecked, the wizard receives the first and third device.
            var devicesToProcess = DevicesToUpdate
                .Where(device => device.IsChecked)
                .Select(device => device.DeviceViewModel)
                .ToList();
            _firmwareUpdaterWizard.MoveToFirmwareDevicesProgressStep(devicesToProcess, _firmwareUpdateData);
        }

        public void Cancel()
        {
            // Closes the dialog through the current dialog service of the parent view model.
            ParentViewModel.GetService<ICurrentDialogService>().Close();
        }
    }
}
