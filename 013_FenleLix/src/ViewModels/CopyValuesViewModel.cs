using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using FenleLix.Messages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Модуль управления отображением копирования значений по параметрам  
    /// </summary>
    [POCOViewModel]
    public class CopyValuesViewModel :ISupportParentViewModel
    {
        /// <summary>
        /// Source device whose parameter values are read by index and copied onto each selected
        /// target.
        /// </summary>
        private readonly Device _selectedDevice;

        /// <summary>
        /// Ссылка на ViewModel окна - владельца
        /// </summary>
        public  object ParentViewModel { get; set; }

        /// <summary>
        /// Empty when built with the parameterless constructor, so the select-all setter and the
        /// copy loop then do nothing.
        /// </summary>
        public ObservableCollection<SelectableDeviceViewModel> DuplicatableDevices { get;}

        /// <summary>
        /// Выбраны ли все устройства
        /// </summary>
        public virtual bool IsSelectAllDevices
        {
            get { return _isSelectAllDevices;}
            // Pushes the flag down to every device, so ticking select-all overwrites any
            // individual choices made earlier.
            set
            {
                _isSelectAllDevices = value;
                foreach (var dev in DuplicatableDevices)
                {
                    dev.IsSelected = value;
                }
                this.RaisePropertyChanged(vm => vm.IsSelectAllDevices);
            }
        }

        private bool _isSelectAllDevices;

        /// <summary>
        /// Указывает, включено ли копирование сетевых настроек
        /// </summary>
        public virtual bool IsDuplicateNetworkSettings { get; set; }
        
        /// <summary>
        /// Команда копирования значений - список модулей для копирования
        /// </summary>
        public ICommand DuplicateCommand { get; }

        /// <summary>
        /// Конструктор для раннего конструирования TemplateViewModel
        /// </summary>
        public CopyValuesViewModel()
        {

            DuplicatableDevices = new ObservableCollection<SelectableDeviceViewModel>();
        }

        /// <param name="mainWindowViewModel">ViewModel основного окна</param>
        /// <param name="selectedDevice">Устройство, настройки которого копируются</param>
        /// <param name="duplicatableDevices">Модули, в которые копируются настройки</param>
        public CopyValuesViewModel(object mainWindowViewModel,Device selectedDevice,IEnumerable<Device> duplicatableDevices)
        {
            ParentViewModel = mainWindowViewModel;
            _selectedDevice = selectedDevice;
            // Every target starts unselected, so the copy command stays disabled until the user
            // picks at least one device.
            DuplicatableDevices = new ObservableCollection<SelectableDeviceViewModel>(duplicatableDevices.Select(dev=> ViewModelSource.Create<SelectableDeviceViewModel>(()=>new SelectableDeviceViewModel(dev) {IsSelected = false })));
            // Copying is allowed only while at least one target is selected.
            DuplicateCommand = new DelegateCommand(DuplicateValues, () => DuplicatableDevices.Any(dev=> dev.IsSelected), true);
            // Keeps the select-all box in step when a single device is ticked or unticked in the
            // list.
            Messenger.Default.Register<DeviceReplacementSelectionMessage>(this, SelectionChanged);
        }

        /// <summary>
        /// Writes the backing field, not the property, because the setter would push the value back
        /// to every device and undo a partial selection.
        /// </summary>
        private void SelectionChanged(DeviceReplacementSelectionMessage message)
        {
            // All() on an empty list is true, so with no targets the select-all box shows as
            // ticked.
            _isSelectAllDevices = DuplicatableDevices.All(dev => dev.IsSelected);
            this.RaisePropertyChanged(vm => vm.IsSelectAllDevices);
        }

        private void DuplicateValues()
        {
            foreach (var duplicatableDevice in DuplicatableDevices.Where(dev => dev.IsSelected))
            {
                // Parameters are matched by position, so the target list must have the same order
                // as the source; only the positions both lists hold are copied.
                for (var i = 0; i < duplicatableDevice.Device.AllDeviceParameters.Count && i < _selectedDevice.AllDeviceParameters.Count; i++)
                {
                    if (duplicatableDevice.Device.AllDeviceParameters[i].AccessRights != AccessRights.Read
                        && duplicatableDevice.Device.AllDeviceParameters[i].AccessRights != AccessRights.ParentEditInProjectModeOnly)
                    {
                        // Parameters with a communication option are network settings and are
                        // copied only when the user asked for them; read-only and
                        // project-mode-only parameters are never written.
                        if(IsDuplicateNetworkSettings || !duplicatableDevice.Device.AllDeviceParameters[i].Options.OfType<CommunicationConfigurationOption>().Any())
                            duplicatableDevice.Device.AllDeviceParameters[i].Value = _selectedDevice.AllDeviceParameters[i].Value;
                    }
                }
            }
            // The window closes right after copying, so there is no separate confirm step.
            this.GetService<ICurrentWindowService>().Close();
        }
    }
}
