/*
 * A checkable device entry for a selection list, pairing a display string with its
 * DeviceViewModel.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenleLix.ViewModels;

namespace FenleLix.FirmwareAutoUpdateModels
{
    public class DeviceToUpdate : INotifyPropertyChanged
    {    
        private bool _isChecked;

        public string DeviceInfo { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Every set raises PropertyChanged, even when the value is unchanged, while
                // DeviceInfo and DeviceViewModel changes are never announced.
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public DeviceViewModel DeviceViewModel { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
