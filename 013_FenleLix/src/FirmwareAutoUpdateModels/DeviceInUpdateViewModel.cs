/*
 * Holds the display state of one device while its firmware is updated: its description, its
 * progress, and flags for completion, error and pinging. Build instances through Create, which
 * uses DevExpress ViewModelSource so that the virtual properties raise change notifications for
 * bindings. When a Progress<int> is supplied, each value it reports is copied into Progress.
 * Without one, the view model is marked indeterminate.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.Converters;
using FenleLix.ViewModels;
using UIThemes;

namespace FenleLix.FirmwareAutoUpdateModels
{
    [POCOViewModel]
    public class DeviceInUpdateViewModel
    {
        /// <summary>
        /// Each read creates a new converter and turns the 16-pixel help bitmap into a WPF
        /// ImageSource.
        /// </summary>
        public virtual ImageSource HelpIcon => new BitmapToImageSourceConverter().Convert(Icons16Pixel.Help, typeof(ImageSource), null, CultureInfo.CurrentCulture) as ImageSource;

        public string UpdatingResult { get; set; }

        public string DeviceInfo { get; }

        public DeviceViewModel DeviceViewModel { get; set; }

        public IProgress<int> ProgressReporter { get; }

        public virtual int Progress { get; set; }

        public virtual bool IsProgressVisible { get; set; }

        public virtual bool IsUpdatingCompletedVisible { get; set; }
        public virtual bool IsUpdatingError { get; set; }

        public bool IsIndeterminate { get; }

        public bool IsUpdatingSuccess { get; set; }

        public bool IsPinging { get; set; }

        public string TextOnError { get; set; }

        public bool IsDeviceBusy
        {
            get
            {
                // Reads and writes go straight through to DeviceViewModel, so that property must
                // be assigned before IsDeviceBusy is used.
                return DeviceViewModel.IsBusy;
            }
            set
            {
                DeviceViewModel.IsBusy = value;
            }
        }

        public DeviceInUpdateViewModel(string deviceInfo, Progress<int> progress =  null)
        {
            DeviceInfo = deviceInfo;
            IsProgressVisible = true;
            IsUpdatingCompletedVisible = false;
            IsPinging = false;
            // A missing reporter means there are no numeric updates; for example, Create(info)
            // yields IsIndeterminate true and leaves Progress at 0.
            IsIndeterminate = progress == null;
            ProgressReporter = progress;
            if (!IsIndeterminate)
            {
                // Progress<T> runs this handler on the context it captured when it was
                // constructed.
                progress.ProgressChanged += (sender, i) => Progress = i;
            }
        }

        public static DeviceInUpdateViewModel Create(string deviceInfo, Progress<int> progress = null)
        {
            return ViewModelSource.Create(() => new DeviceInUpdateViewModel(deviceInfo, progress));
        }
    }
}
