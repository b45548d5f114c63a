using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ArchiveDepthCalculation;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Options;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.ArchiveViewModels
{
    /// <summary>
    /// View model of archive configuration window.
    /// </summary>
    [POCOViewModel]
    public class ConfigureArchiveViewModel : ViewModelBase
    {
        /// <summary>
        /// Label shown before the computed period; the trailing colon and space are part of the
        /// text, so the view places the value right after it.
        /// </summary>
        public string OverwritingPeriodTxt => Resources.ConfigureArchive_OverwritingPeriod + ": ";

        /// <summary>
        /// Formatted text, not a TimeSpan; rebuilt by CalculateOverwritingPeriod from the days,
        /// hours and minutes of the calculator result.
        /// </summary>
        public virtual string OverwritingPeriod { get; set; }

        /// <summary>
        /// Converted on every read; the getter builds a new converter and image each time it is
        /// called.
        /// </summary>
        public virtual System.Windows.Media.ImageSource HelpIcon => new Jalmenex.UI.Framework.Converters.BitmapToImageSourceConverter()
            .Convert(Icons16Pixel.Help, typeof(System.Windows.Media.ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as System.Windows.Media.ImageSource;

        /// <summary>
        /// View model of archive period setting.
        /// </summary>
        public ArchivePeriodSettingViewModel ArchivePeriodSettingContentControl { get; set; }

        /// <summary>
        /// View model of archive files amount setting.
        /// </summary>
        public ArchiveFilesAmountSettingViewModel ArchiveFilesAmountSettingContentControl { get; set; }

        /// <summary>
        /// View model of archive volume setting.
        /// </summary>
        public ArchiveVolumeSettingViewModel ArchiveVolumeSettingContentControl { get; set; }

        /// <summary>
        /// Write command.
        /// </summary>
        public AsyncCommand WriteCommand { get; set; }

        /// <summary>
        /// Source of the notification service used to report the write result.
        /// </summary>
        private MainWindowViewModel ParentViewModel { get; }

        /// <summary>
        /// Device view model.
        /// </summary>
        private DeviceViewModel DeviceViewModel { get; }

        /// <summary>
        /// Initializes a new instance of <see cref="ConfigureArchiveViewModel"/> class.
        /// Protected for <see cref="ViewModelSource"/>.
        /// </summary>
        /// <param name="deviceViewModel"><see cref="DeviceViewModel"/>.</param>
        protected ConfigureArchiveViewModel(DeviceViewModel deviceViewModel, MainWindowViewModel parentViewModel)
        {
            // Both references must be set before the child view models are created and before
            // CalculateOverwritingPeriod runs, since that reads DeviceViewModel.Device.
            DeviceViewModel = deviceViewModel;
            ParentViewModel = parentViewModel;
            // инициализируем представление настройки архива временным интервалом
            ArchivePeriodSettingContentControl = ArchivePeriodSettingViewModel.Create(deviceViewModel, parentViewModel);

            // инициализируем представление настройки архива числом файлов
            ArchiveFilesAmountSettingContentControl = ArchiveFilesAmountSettingViewModel.Create(deviceViewModel, parentViewModel);

            // инициализируем представление настройки архива размером файлов архива
            ArchiveVolumeSettingContentControl = ArchiveVolumeSettingViewModel.Create(deviceViewModel, parentViewModel);

            // CanWrite is evaluated by the command, so Write stays disabled while any of the three
            // settings is invalid.
            WriteCommand = new AsyncCommand(Write, CanWrite);

            (ArchivePeriodSettingContentControl as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;
            (ArchiveFilesAmountSettingContentControl as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;
            (ArchiveVolumeSettingContentControl as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;

            // Runs once with the initial settings so the period is shown before the user edits
            // anything; it runs whether or not the settings are valid.
            CalculateOverwritingPeriod();
        }

        /// <summary>
        /// Any property change in any of the three child view models lands here, not only changes
        /// to the value itself.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recalculates only when all three settings are valid; otherwise the last shown period
            // stays, so it can lag behind invalid input.
            if (ArchivePeriodSettingContentControl.IsValid
                && ArchiveFilesAmountSettingContentControl.IsValid
                && ArchiveVolumeSettingContentControl.IsValid)
            {
                CalculateOverwritingPeriod();
            }
        }

        /// <summary>
        /// Creates an instance of <see cref="ConfigureArchiveViewModel"/>.
        /// </summary>
        /// <param name="deviceViewModel"><see cref="DeviceViewModel"/>.</param>
        /// <returns>Instance of <see cref="ConfigureArchiveViewModel"/>.</returns>
        public static ConfigureArchiveViewModel Create(DeviceViewModel deviceViewModel, MainWindowViewModel parentViewModel)
        {
            // ViewModelSource builds the POCO proxy, which is why the constructor is protected and
            // the virtual properties raise change notifications.
            return ViewModelSource.Create(() => new ConfigureArchiveViewModel(deviceViewModel, parentViewModel));
        }

        /// <summary>
        /// The values are passed as files amount, volume, period, in that order; swapping arguments
        /// would compute a wrong period without any error.
        /// </summary>
        private void CalculateOverwritingPeriod()
        {
            // вычисляем период перезаписи
            var calculator = ArchiveDepthCalculationFactory.GetInstance("");

            // собираем информацию о параметрах ивентах и слотах
            var parametersInfo = GetParametersInfo();

            // Convert.ToUInt32 throws on negative values or values above uint.MaxValue, so callers
            // rely on the child view models' validity checks.
            var overwritingPeriod = calculator.Calculate(
                Convert.ToUInt32(ArchiveFilesAmountSettingContentControl.ArchiveFilesAmount),
                Convert.ToUInt32(ArchiveVolumeSettingContentControl.ArchiveVolume),
                Convert.ToUInt32(ArchivePeriodSettingContentControl.ArchivePeriod),
                parametersInfo);
            // Only days, hours and minutes are shown; seconds are dropped, and a period of 1 day 2
            // h 30 min fills the format as 1, 2, 30.
            OverwritingPeriod = string.Format(Resources.ConfigureArchive_OverwritingPeriodValue, overwritingPeriod.Days, overwritingPeriod.Hours, overwritingPeriod.Minutes);
        }

        /// <summary>
        /// Each tuple is (value size, number of archived parameters with that size); e.g. three
        /// 4-byte and two 8-byte parameters give (4,3) and (8,2).
        /// </summary>
        private List<System.Tuple<uint, uint>> GetParametersInfo()
        {
            // A parameter counts only if it has an option named "ArchiveOption"; the cast assumes
            // that option is an ArchiveOption, otherwise ValueSize access throws.
            return DeviceViewModel.Device.AllDeviceParameters.Where(param => param.Options.Any(option => option.Name == "ArchiveOption"))
                .Select(param => param).ToList()
                .GroupBy(param => (param.Options.FirstOrDefault(option => option.Name == "ArchiveOption") as ArchiveOption).ValueSize)
                .ToList()
                .Select(
                    group => new Tuple<uint, uint>(Convert.ToUInt32(group.Key), Convert.ToUInt32(group.Count())))
                .ToList();
        }

        /// <summary>
        /// Write.
        /// </summary>
        private async Task Write()
        {
            // Any failure, including the offline check, ends in the error notification; no
            // exception leaves this method.
            try
            {
                // The online check runs before IsBusy is set, so an offline device never shows the
                // busy state.
                if (await DeviceViewModel.Device.DeviceCommunication.CheckIsOnline() == DeviceOnlineStatus.Offline)
                {
                    // Thrown only to reach the shared catch, which shows the generic error
                    // notification.
                    throw new DeviceOfflineException(DeviceViewModel.Address);
                }

                // Reset in finally, so the busy state clears on success and on failure.
                DeviceViewModel.IsBusy = true;

                // Parameters are changed on the device model before the write; if the write fails,
                // the new values stay on the model.
                await DeviceViewModel.Device.WriteParameters(GetParametersToWrite());
                // Not awaited; the notification is started and Write continues.
                ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.ConfigureArchive_SuccessNotificationHeader, Resources.ConfigureArchive_SuccessNotificationMessage, true)).ShowAsync();
            }
            catch (Exception)
            {
                ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.ConfigureArchive_ErrorNotificationHeader, Resources.ConfigureArchive_ErrorNotificationMessage, false)).ShowAsync();
            }
            finally
            {
                DeviceViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Each parameter is found by option name, else in the archive catalogue as the settings
        /// load it; a missing one stays null and is still put in the returned list.
        /// </summary>
        private IReadOnlyList<Parameter> GetParametersToWrite()
        {
            // Only the first parameter carrying the option is updated; others with the same option
            // keep their values.
            var archivingPeriodParam = DeviceViewModel.Device.AllDeviceParameters.FirstOrDefault(param => param.Options.Any(option => option.Name == "ArchivingPeriodOption"))
                ?? ArchivePeriodSettingContentControl.GetArchiveCatalog(DeviceViewModel.Device.AllDeviceParameters)?.Parameters[0];
            if (archivingPeriodParam != null)
            {
                archivingPeriodParam.Value = ArchivePeriodSettingContentControl.ArchivePeriod;
            }

            var archiveFilesAmountParam = DeviceViewModel.Device.AllDeviceParameters.FirstOrDefault(param => param.Options.Any(option => option.Name == "ArchiveFilesAmountOption"))
                ?? ArchiveFilesAmountSettingContentControl.GetArchiveCatalog(DeviceViewModel.Device.AllDeviceParameters)?.Parameters[1];
            if (archiveFilesAmountParam != null)
            {
                archiveFilesAmountParam.Value = ArchiveFilesAmountSettingContentControl.ArchiveFilesAmount;
            }

            var archiveVolumeParam = DeviceViewModel.Device.AllDeviceParameters.FirstOrDefault(param => param.Options.Any(option => option.Name == "ArchiveVolumeOption"))
                ?? ArchiveVolumeSettingContentControl.GetArchiveCatalog(DeviceViewModel.Device.AllDeviceParameters)?.Parameters[2];
            if (archiveVolumeParam != null)
            {
                archiveVolumeParam.Value = ArchiveVolumeSettingContentControl.ArchiveVolume;
            }

            // Order is period, files amount, volume; entries may be null when the device lacks both
            // that option and the archive catalogue.
            return new List<Parameter>
            {
                archivingPeriodParam,
                archiveFilesAmountParam,
                archiveVolumeParam
            };
        }

        /// <summary>
        /// Проверка возможности выполнения команды записи.
        /// </summary>
        /// <returns>True, можно выполнять команду, false - нет.</returns>
        private bool CanWrite()
        {
            // Same condition that gates recalculation in OnPropertyChanged; both must change
            // together.
            return ArchivePeriodSettingContentControl.IsValid
                && ArchiveFilesAmountSettingContentControl.IsValid
                && ArchiveVolumeSettingContentControl.IsValid;
        }

        /// <summary>
        /// Cancel.
        /// </summary>
        public void Cancel()
        {
            // закрываем окно, в котором находится элемент управления
            GetService<ICurrentDialogService>().Close();
        }
    }
}
