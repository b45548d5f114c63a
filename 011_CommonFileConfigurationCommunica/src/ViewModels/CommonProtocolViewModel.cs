/*
 * Holds what the common protocol panel binds to: the device description collections, the search
 * mode and four serial-line option lists (speed, parity, data bits, stop bits). The constructor
 * builds each option list once through CreateSettings, which wraps a TitledComboBoxViewModel in a
 * DevExpress POCO proxy. Both description collections start empty. The virtual properties are made
 * into change-notifying properties by the generated POCO subclass.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.Ports;
using CommunicationsUiControls.ViewModels;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;

namespace CommonFileConfigurationCommunication.ViewModels
{
    /// <summary>
    /// Common settings of a file-configured protocol: the device descriptions offered for adding,
    /// manual (one chosen description) or automatic (every description) search, and the serial
    /// line parameters the search and the replacement use.
    /// </summary>
    [POCOViewModel]
    public class CommonProtocolViewModel
    {
        public CommonProtocolViewModel(bool areDeviceVersionsVisible)
        {
            // The only state taken from the caller; every option list below is fixed and is the
            // same for each instance.
            AreDeviceVersionsVisible = areDeviceVersionsVisible;
            DeviceConfigs = new ObservableCollection<DeviceConfigurationViewModel>();
            DisplayedDeviceConfigs = new ObservableCollection<DeviceConfigurationViewModel>();

            // Speeds run from fastest to slowest, so 115200 is the first item; each label is the
            // number's text and each value the int itself.
            SpeedSettings = CreateSettings(Resources.Speed, new List<ComboBoxValues>
            {
                new ComboBoxValues(115200.ToString(), 115200),
                new ComboBoxValues(57600.ToString(), 57600),
                new ComboBoxValues(38400.ToString(), 38400),
                new ComboBoxValues(19200.ToString(), 19200),
                new ComboBoxValues(9600.ToString(), 9600),
                new ComboBoxValues(4800.ToString(), 4800),
                new ComboBoxValues(2400.ToString(), 2400),
                new ComboBoxValues(1200.ToString(), 1200)
            });
            // Labels are localized texts, and the values are System.IO.Ports.Parity members, so a
            // chosen item can go straight to a serial port setting.
            ParitySettings = CreateSettings(Resources.Parity, new List<ComboBoxValues>
            {
                new ComboBoxValues(Resources.NoParity, Parity.None),
                new ComboBoxValues(Resources.EvenParity, Parity.Even),
                new ComboBoxValues(Resources.OddParity, Parity.Odd),
                new ComboBoxValues(Resources.MarkerParity, Parity.Mark),
                new ComboBoxValues(Resources.SpaceParity, Parity.Space)
            });
            // Only 8 and 7 data bits are offered, as ints.
            DataBitsSettings = CreateSettings(Resources.DataBits, new List<ComboBoxValues>
            {
                new ComboBoxValues(8.ToString(), 8),
                new ComboBoxValues(7.ToString(), 7)
            });
            // The 1.5 label is formatted with the current culture, so it reads "1,5" where the
            // decimal separator is a comma; its value is StopBits.OnePointFive.
            StopBitSettings = CreateSettings(Resources.StopBits, new List<ComboBoxValues>
            {
                new ComboBoxValues(1.ToString(), StopBits.One),
                new ComboBoxValues(1.5.ToString(CultureInfo.CurrentCulture), StopBits.OnePointFive),
                new ComboBoxValues(2.ToString(), StopBits.Two)
            });
        }

        /// <summary>
        /// Every description found on disk, each version apart.
        /// </summary>
        public ObservableCollection<DeviceConfigurationViewModel> DeviceConfigs { get; }

        /// <summary>
        /// The descriptions offered in the list: the latest version of each device.
        /// </summary>
        public ObservableCollection<DeviceConfigurationViewModel> DisplayedDeviceConfigs { get; }

        /// <summary>
        /// Virtual so that the POCO proxy raises change notifications when the chosen description
        /// changes.
        /// </summary>
        public virtual DeviceConfigurationViewModel SelectedConfigurationToAdd { get; set; }

        /// <summary>
        /// Virtual for the same reason: a binding sees each switch between manual and automatic
        /// search.
        /// </summary>
        public virtual bool IsManualSetMode { get; set; }

        public virtual bool AreDeviceVersionsVisible { get; set; }

        public TitledComboBoxViewModel SpeedSettings { get; }

        public TitledComboBoxViewModel ParitySettings { get; }

        public TitledComboBoxViewModel DataBitsSettings { get; }

        public TitledComboBoxViewModel StopBitSettings { get; }

        private static TitledComboBoxViewModel CreateSettings(string title, List<ComboBoxValues> values)
        {
            // ViewModelSource.Create builds the runtime-generated POCO subclass rather than the
            // plain class, so the combo box's virtual properties notify their bindings.
            return ViewModelSource.Create(() => new TitledComboBoxViewModel(title, values));
        }
    }
}
