/*
 * Exposes one device's archiving period as editable text checked against a range taken from the
 * device's parameters. The constructor locates the parameter, copies its range into Min and Max,
 * and routes its current value through the ArchivePeriodString setter, so the initial text is
 * validated the same way as user input. That setter holds the single error string that IsValid and
 * both IDataErrorInfo members read.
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
    public class ArchivePeriodSettingViewModel : BaseArchiveSetting, IDataErrorInfo
    {
        private string _archivePeriodString;
        private string _error;

        public DeviceViewModel DeviceViewModel { get; set; }
        public object ParentViewModel { get; set; }
        /// <summary>
        /// Updated only when the text parses and lies within Min to Max. After invalid input it
        /// keeps the last valid value.
        /// </summary>
        public ulong ArchivePeriod { get; private set; }

        public bool IsValid => string.IsNullOrEmpty(_error);

        public string ArchivePeriodString
        {
            get => _archivePeriodString;
            set
            {
                if (value == _archivePeriodString)
                    return;

                _archivePeriodString = value.TrimLeadingZero();

                // Example with Min 1 and Max 60: "75" parses but exceeds Max, so the error is set
                // and ArchivePeriod stays unchanged. Non-numeric text fails TryParse and takes the
                // same branch.
                if (ulong.TryParse(_archivePeriodString, out var archivePeriod) && archivePeriod >= Min && archivePeriod <= Max)
                {
                    _error = string.Empty;
                    ArchivePeriod = archivePeriod;
                }
                else
                {
                    _error = string.Format(FenleLix.Localization.Properties.Resources.ConfigureArchive_ErrorValidation, Min, Max);
                }

                this.RaisePropertyChanged(vm => vm.ArchivePeriodString);
                this.RaisePropertyChanged(vm => vm.IsValid);
            }
        }

        public ArchivePeriodSettingViewModel(DeviceViewModel deviceViewModel, object parentViewModel)
        {
            DeviceViewModel = deviceViewModel;
            ParentViewModel = parentViewModel;

            var parameter = deviceViewModel.Device.AllDeviceParameters.FirstOrDefault(param =>
                param.Options.Any(option => option.Name == "ArchivingPeriodOption"));

            if (parameter == null)
            {
                var parameterCatalogue = GetArchiveCatalog(deviceViewModel.Device.AllDeviceParameters);

                if (parameterCatalogue == null)
                {
                    // Reached when no parameter carries the period option and no parameter's
                    // parent falls in the archive catalogue id range.
                    throw new ArgumentException();
                }

                parameter = parameterCatalogue.Parameters[0];
            }

            var (min, max) = parameter.GetRange();

            // Min and Max must be set before the string assignment below, or the setter would
            // validate against the default range of zero to zero.
            Min = Convert.ToUInt64(min);
            Max = Convert.ToUInt64(max);
            ArchivePeriod = Convert.ToUInt64(parameter.Value);
            ArchivePeriodString = ArchivePeriod.ToString();
        }

        public static ArchivePeriodSettingViewModel Create(DeviceViewModel deviceViewModel, object parentViewModel)
        {
            return ViewModelSource.Create(() => new ArchivePeriodSettingViewModel(deviceViewModel, parentViewModel));
        }

        #region Implementation of IDataErrorInfo

        /// <summary>
        /// Returns the same error for every column name, because this view model validates a single
        /// value.
        /// </summary>
        public string this[string columnName] => _error;

        public string Error => _error;

        #endregion
    }
}
