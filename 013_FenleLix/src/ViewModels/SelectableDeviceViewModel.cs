using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;

namespace FenleLix.ViewModels
{
    /// <summary>
    /// VM устройства с указанием статуса на подання в меню списка доступных версий прошивки 
    /// </summary>
    public class SelectableDeviceViewModel : DeviceViewModel, IDataErrorInfo
    {
        private bool _isSelected;

        public SelectableDeviceViewModel(Device device) : base(device)
        {
            // A device with any Critical status cannot be selected; other status levels
            // still allow it.
            IsSelectable = !device.Statuses.Any(status =>
                status.ErrorLevel == ErrorLevel.Critical);
            // Selectable devices start selected and the rest start unselected, and the setter
            // keeps it that way.
            _isSelected = IsSelectable;
        }

        /// <summary>
        /// Имя устройства вместе с дополнительной информацией
        /// </summary>
        public override String Name
        {
            // With no communication object the name ends in a trailing space.
            get { return Device.DeviceName + " " + Device.DeviceCommunication?.AdditionalInfo; }
        }

        /// <summary>
        /// Можно ли выбирать устройство или нельзя
        /// </summary>
        public Boolean IsSelectable { get; }

        /// <summary>
        /// Выбрано или не выбрано
        /// </summary>
        public Boolean IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Changes to unselectable devices and repeated values are ignored, so the message
                // goes out only on a real change.
                if (!IsSelectable || value == _isSelected)
                {
                    return;
                }
                _isSelected = value;
                this.RaisePropertyChanged(vm => vm.IsSelected);
                // The property change is raised before the message, so receivers see the new
                // value.
                Messenger.Default.Send(new DeviceReplacementSelectionMessage(this));
            }
        }

        /// <summary>
        /// Примечания к устройству
        /// </summary>
        public String Tooltip
        {
            get
            {
                var builder = new StringBuilder();
                foreach (var additionalStatus in Device.Statuses)
                {
                    builder.AppendLine(additionalStatus.Message);
                }
                // Removes the final line break that AppendLine leaves; with no statuses the result
                // is empty.
                return builder.ToString().TrimEnd(Environment.NewLine.ToCharArray());
            }
        }

        /// <summary>
        /// Видимость примечаний
        /// </summary>
        public Visibility TooltipVisibility
        {
            get
            {
                // Hidden exactly when there are no statuses, which matches an empty Tooltip.
                if (!Device.Statuses.Any())
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Адрес устройства
        /// </summary>
        public override String Address
        {
            get
            {
                if (Device.DeviceCommunication == null)
                {
                    return String.Empty;
                }
                return Device.DeviceCommunication.Address;
            }
        }

        /// <summary>
        /// Версия устройства
        /// </summary>
        public String Version
        {
            get
            {
                if (Device.DeviceCommunication == null)
                {
                    return String.Empty;
                }
                return Device.DeviceCommunication.Version;
            }
        }

        /// <summary>
        /// No column is ever reported as invalid; only the object-level Error carries text.
        /// </summary>
        public String this[String columnName]
        {
            get { return String.Empty; }
        }

        #region IDataErrorInfo Members

        public String Error
        {
            // The whole-object error is the status text, so a device with any status, even a
            // harmless one, reports an error.
            get { return Tooltip; }
        }

        #endregion
    }
}
