/*
 * A wizard step that lets the user pick a firmware version and then one firmware within it, and
 * forwards each choice to the firmware update service of every given device. Setting
 * SelectedVersion sets off a chain: it loads that version's firmwares and description, then
 * assigns the first firmware through the SelectedFirmware setter, which pushes it to the devices.
 * SelectedFirmware has no backing field and reads back from the shared content object. The
 * constructor picks layout values by the concrete content type and then selects the last version.
 * Load hands the choice to the wizard's device selection step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Configurer.CommonObjects.Services;
using CommonMxCommunication.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.ApplicationLayer.FirmwareUpdateData;
using FenleLix.InfrastructureLayer.Adapters.Presenters;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareContentSelectionViewModel : BaseFirmwareUpdateViewModel
    {
        private readonly FirmwareUpdaterWizard _firmwareUpdaterWizard;
        private readonly IFirmwareContentUpdate _content;
        private readonly IReadOnlyList<DeviceViewModel> _devices;
        private string _selectedVersion;
        private List<IFirmwareContent> _firmwares;
        private string _description;
        private int _descriptionSpan;
        private bool _areFirmwaresVisible;
        private int _maxWidth;

        /// <summary>
        /// Загруженные прошивки
        /// </summary>
        public ObservableCollection<string> Versions => new ObservableCollection<string>(_content.FirmwaresDict.Select(item => item.Key));

        /// <summary>
        /// Выбранная версия 
        /// </summary>
        public string SelectedVersion 
            { get => _selectedVersion;
              // Values normally come from the FirmwaresDict keys, through Versions or the
              // constructor, so the indexer lookup below expects the version to be present.
              set
              {
                  _selectedVersion = value;
                  Firmwares = _content.FirmwaresDict[_selectedVersion];
                  // A version with no package entry gets an empty description instead of failing.
                  Description = _content.PackagesDict.TryGetValue(_selectedVersion, out var item) ? item.Description : string.Empty;
                  // This goes through the property setter, not a field, so every device service
                  // receives the new default. An empty firmware list yields null.
                  SelectedFirmware = Firmwares.FirstOrDefault();

                  // This is raised last, so listeners already see the updated Firmwares,
                  // Description and selection.
                  this.RaisePropertyChanged(vm => vm.SelectedVersion);
              } 
            }

        /// <summary>
        /// Прошивка, выбранная пользователем
        /// </summary>
        public IFirmwareContent SelectedFirmware
            {
                // The value assigned in the setter is only forwarded to the devices. What the
                // getter returns depends on how _content reflects ChangeSelectedFirmwareToUpdate.
                get => _content.SelectedFirmware;
                set
                {
                    // Every device gets the same firmware and version. An empty device list
                    // forwards nothing, but the change is still raised.
                    foreach (var device in _devices)
                    {
                        var deviceCommunication = device.Device.DeviceCommunication;
                        var firmwareUpdater = deviceCommunication.GetService<IFirmwareUpdateService>().ContentFirmwareUpdate;
                        firmwareUpdater.ChangeSelectedFirmwareToUpdate(value, SelectedVersion);
                    }

                    this.RaisePropertyChanged(vm => vm.SelectedFirmware);
                }
            }

        /// <summary>
        /// Загруженные по local-конфигурации прошивки
        /// </summary>
        public List<IFirmwareContent> Firmwares
            {
                get => _firmwares;
                set
                {
                    _firmwares = value;
                    this.RaisePropertyChanged(vm => vm.Firmwares);
                }
            }

        /// <summary>
        /// Описание версии
        /// </summary>
        public string Description
            {
                get => _description;
                set
                {
                    _description = value;
                    this.RaisePropertyChanged(vm => vm.Description);
                }
            }

        /// <summary>
        /// Количество занимаемых столбцов описания версии
        /// </summary>
        public int DescriptionSpan
            {
                get => _descriptionSpan;
                set
                {
                    _descriptionSpan = value;
                    this.RaisePropertyChanged(vm => vm.DescriptionSpan);
                }
            }

        /// <summary>
        /// Видимость элемента выделения прошивки
        /// </summary>
        public bool AreFirmwaresVisible
            {
                get => _areFirmwaresVisible;
                set
                {
                    _areFirmwaresVisible = value;
                    this.RaisePropertyChanged(vm => vm.AreFirmwaresVisible);
                }
            }

        /// <summary>
        /// The width limit is fixed by the constructor: 250 for local content and 500 otherwise.
        /// </summary>
        public int MaxWidth
            {
                get => _maxWidth;
                set
                {
                    _maxWidth = value;
                    this.RaisePropertyChanged(vm => vm.MaxWidth);
                }
            }

        protected FirmwareContentSelectionViewModel(
            FirmwareUpdaterWizard firmwareUpdaterWizard,
            FirmwareUpdaterViewModel parentViewModel, 
            IFirmwareContentUpdate content,
            IReadOnlyList<DeviceViewModel> devices
            )
        {
            AllowClose = true;
            ParentViewModel = parentViewModel;

            _firmwareUpdaterWizard = firmwareUpdaterWizard ?? throw new ArgumentNullException(nameof(firmwareUpdaterWizard));
            _content = content;
            _devices = devices;

            // The same type test drives all three layout values. For either local content type the
            // span is 2, the firmware list is visible and the width is 250. Any other content gets
            // a span of 3, a hidden list and a width of 500.
            DescriptionSpan = _content is FirmwareContentUpdateLocal || _content is CommonFileConfigurationCommunication.Services.Firmware.FirmwareContentUpdateLocal ? 2 : 3;
            AreFirmwaresVisible = _content is FirmwareContentUpdateLocal || _content is CommonFileConfigurationCommunication.Services.Firmware.FirmwareContentUpdateLocal;
            MaxWidth = _content is FirmwareContentUpdateLocal || _content is CommonFileConfigurationCommunication.Services.Firmware.FirmwareContentUpdateLocal ? 250 : 500;

            // Last() throws on an empty dictionary. Assigning through the property runs the whole
            // selection chain, so the devices start out with the last version's first firmware.
            SelectedVersion = _content.FirmwaresDict.Last().Key;
        }

        /// <summary>
        /// ViewModelSource.Create builds the DevExpress POCO proxy subclass. This is why the
        /// constructor is protected and why instances are made here.
        /// </summary>
        public static FirmwareContentSelectionViewModel Create(
            FirmwareUpdaterWizard firmwareUpdaterWizard,
            FirmwareUpdaterViewModel parentViewModel,
            IFirmwareContentUpdate content,
            IReadOnlyList<DeviceViewModel> devices)
            => ViewModelSource.Create(() => new FirmwareContentSelectionViewModel(firmwareUpdaterWizard, parentViewModel, content, devices));


        /// <summary>
        /// The same device list moves on together with the current firmware, read from _content,
        /// and the selected version.
        /// </summary>
        public void Load()
            => _firmwareUpdaterWizard.MoveToFirmwareDevicesSelectionStep(_devices, new FirmwareContentData(SelectedFirmware, SelectedVersion));

        /// <summary>
        /// Closes the whole dialog through the parent's dialog service, without moving the wizard.
        /// </summary>
        public void Cancel()
            => ParentViewModel.GetService<ICurrentDialogService>().Close();
    }
}
