/*
 * Edits how many archive files a device keeps, entered as text and checked against a range. The
 * constructor finds the device parameter with an option named ArchiveFilesAmountOption, or else
 * takes the second parameter of the archive catalog. It reads Min, Max and the current value from
 * that parameter, then assigns the text so validation runs once at start. Each later edit
 * re-parses the text and sets or clears the single error that IDataErrorInfo reports.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.ExtensionMethods;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Interfaces;

namespace FenleLix.ViewModels.ArchiveViewModels
{
    [POCOViewModel]
    public class ArchiveFilesAmountSettingViewModel : BaseArchiveSetting, IDataErrorInfo
    {
        private string _archiveFilesAmountString;
        private string _error;

        public DeviceViewModel DeviceViewModel { get; set; }

        public object ParentViewModel { get; set; }
        
        /// <summary>
        /// Holds the last value that parsed and fell within Min..Max. For example, with Min 1 and
        /// Max 100, typing 150 keeps the previous amount and only sets the error.
        /// </summary>
        public ulong ArchiveFilesAmount { get; private set; }

        public bool IsValid => string.IsNullOrEmpty(_error);

        public string ArchiveFilesAmountString
        {
            get => _archiveFilesAmountString;
            set
            {
                if (value == _archiveFilesAmountString)
                {
                    return;
                }
                // The text that is stored, parsed and later compared is the result of
                // TrimLeadingZero, not the raw input.
                _archiveFilesAmountString = value.TrimLeadingZero();
                if (ulong.TryParse(_archiveFilesAmountString, out var archiveLifeTimes) && archiveLifeTimes >= Min && archiveLifeTimes <= Max)
                {
                    _error = string.Empty;
                    ArchiveFilesAmount = archiveLifeTimes;
                }
                else
                {
                    _error = string.Format(Resources.ConfigureArchive_ErrorValidation, Min, Max);
                }
                this.RaisePropertyChanged(vm => ArchiveFilesAmountString);
                this.RaisePropertyChanged(vm => IsValid);
            }
        }

        public ArchiveFilesAmountSettingViewModel(DeviceViewModel deviceViewModel, object parentViewModel)
        {
            DeviceViewModel = deviceViewModel;
            ParentViewModel = parentViewModel;

            var parameter = deviceViewModel.Device.AllDeviceParameters.FirstOrDefault(param =>
                param.Options.Any(option => option.Name == "ArchiveFilesAmountOption"));
            if (parameter == null)
            {
                // Index 1 requires the archive catalog to hold at least two parameters.
                parameter = GetArchiveCatalog(deviceViewModel.Device.AllDeviceParameters).Parameters[1];
            }

            (object min, object max) = parameter.GetRange();
            Min = Convert.ToUInt64(min);
            Max = Convert.ToUInt64(max);

            ArchiveFilesAmount = Convert.ToUInt64(parameter.Value);
            // Assigned after Min and Max so the setter validates against the real range. The
            // backing string starts as null, so this first assignment always gets past the
            // equality check.
            ArchiveFilesAmountString = ArchiveFilesAmount.ToString();
        }

        public static ArchiveFilesAmountSettingViewModel Create(DeviceViewModel deviceViewModel, object parentViewModel) =>
            ViewModelSource.Create(() => new ArchiveFilesAmountSettingViewModel(deviceViewModel, parentViewModel));

        /// <summary>
        /// Returns the same message for any column name, and it is empty when the text is valid.
        /// </summary>
        public string this[string columnName] => _error;

        public string Error => _error;
    }
}
