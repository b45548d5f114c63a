/*
 * Exposes one device's archive volume as editable text checked against a range taken from the
 * device's parameters. The constructor finds the parameter tagged with the volume option, or
 * otherwise the third entry of the archive catalogue, and copies its range into Min and Max. It
 * then routes the current value through ArchiveVolumeString, so the initial text is validated like
 * user input. The setter holds the single error string that IsValid and both IDataErrorInfo
 * members return.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CommonMxCommunication.ExtensionMethods;
using Configurer.CommonObjects.ConfigurationClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.ArchiveViewModels
{
    [POCOViewModel]
    public class ArchiveVolumeSettingViewModel : BaseArchiveSetting, IDataErrorInfo
    {
        private string _archiveVolumeString;
        private string _error;

        public DeviceViewModel DeviceViewModel { get; set; }
        public object ParentViewModel { get; set; }

        /// <summary>
        /// Changes only when the text parses within Min to Max. Invalid text leaves the last valid
        /// volume in place.
        /// </summary>
        public ulong ArchiveVolume { get; private set; }

        public bool IsValid => string.IsNullOrEmpty(_error);

        public string ArchiveVolumeString
        {
            get => _archiveVolumeString;
            set
            {
                if (value == _archiveVolumeString)
                    return;

                _archiveVolumeString = value.TrimLeadingZero();

                // Example with Min 10 and Max 500: "5" parses but is below Min, so the error is
                // set and ArchiveVolume keeps its previous value.
                if (ulong.TryParse(_archiveVolumeString, out var archiveVolume) && archiveVolume >= Min && archiveVolume <= Max)
                {
                    _error = string.Empty;
                    ArchiveVolume = archiveVolume;
                }
                else
                {
                    _error = string.Format(FenleLix.Localization.Properties.Resources.ConfigureArchive_ErrorValidation, Min, Max);
                }

                this.RaisePropertyChanged(vm => vm.ArchiveVolumeString);
                this.RaisePropertyChanged(vm => vm.IsValid);
            }
        }

        public ArchiveVolumeSettingViewModel(DeviceViewModel deviceViewModel, object parentViewModel)
        {
            DeviceViewModel = deviceViewModel;
            ParentViewModel = parentViewModel;

            var parameter = deviceViewModel.Device.AllDeviceParameters.FirstOrDefault(param =>
                param.Options.Any(option => option.Name == "ArchiveVolumeOption"));

            if (parameter == null)
            {
                parameter = GetArchiveCatalog(deviceViewModel.Device.AllDeviceParameters).Parameters[2];
            }

            var (min, max) = parameter.GetRange();

            // Assigned before ArchiveVolumeString so the setter validates against the device's
            // range rather than zero to zero.
            Min = Convert.ToUInt64(min);
            Max = Convert.ToUInt64(max);
            ArchiveVolume = Convert.ToUInt64(parameter.Value);
            ArchiveVolumeString = ArchiveVolume.ToString();
        }

        public static ArchiveVolumeSettingViewModel Create(DeviceViewModel deviceViewModel, object parentViewModel)
        {
            return ViewModelSource.Create(() => new ArchiveVolumeSettingViewModel(deviceViewModel, parentViewModel));
        }

        #region Implementation of IDataErrorInfo

        public string this[string columnName] => _error;

        public string Error => _error;

        #endregion
    }
}
