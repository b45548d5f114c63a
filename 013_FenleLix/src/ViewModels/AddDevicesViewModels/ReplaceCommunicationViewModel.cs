/*
 * Moves an existing device to another channel of the same protocol, then re-probes the device and
 * acts on the result. The constructor keeps only communications whose protocol name matches the
 * device's. Selecting a channel finds the communication that owns it and swaps in that
 * communication's settings view. ReplaceCommand rebuilds the device communication, checks its
 * online status and firmware, then closes the window, opens the password popup, or reports
 * failure. A successful unlock reruns the same path and stores a password hash, and any attempt
 * that does not throw is forwarded to the main window's chart service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using CommonFileConfigurationCommunication.Communications;
using Adjustment.CommonCommunication.Communications;
using CommonFileConfigurationCommunication.Options;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Jalmenex.Common.Tools;
using Jalmenex.Common.Tools.Crypto;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configuration;
using Jalmenex.UI.Framework.Messages;
using Jalmenex.GraphicsUtility.Models;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
  using Resources = FenleLix.Localization.Properties.Resources;

  [POCOViewModel]
  public class ReplaceCommunicationViewModel: ISupportParentViewModel
  {
    #region Properties
    private readonly Device _device;
    
    /// <summary>
    /// Deferred LINQ query, re-evaluated on each enumeration; Channels flattens the channels of
    /// every matching communication in their order.
    /// </summary>
    private readonly IEnumerable<ICommunication> _communications;
    public IEnumerable<CommunicationChannel> Channels
    {
      get
      {
        return _communications.SelectMany(com => com.Channels);
      }
    }

    private CommunicationChannel _selectedChannel;
    public virtual CommunicationChannel SelectedChannel
    {
      get { return _selectedChannel; }
      set
      {
        // Channels are compared by Title, not reference, so picking another channel object with
        // the same title is ignored; null to null also returns early.
        if (_selectedChannel?.Title == value?.Title)
          return;

        _selectedChannel = value;
        // The owning communication is found with Contains; if none holds the channel (for example
        // a null selection), _selectedCommunication becomes null and ReplaceCommand stays
        // disabled.
        _selectedCommunication = _communications.FirstOrDefault(com => com.Channels.Contains(_selectedChannel));
        CommunicationView = _selectedCommunication?.ReplaceCommunicationView;
        this.RaisePropertyChanged(vm => vm.SelectedChannel);
      }
    }

    private ICommunication _selectedCommunication;
    #endregion Properties

    #region Commands
    public ICommand ReplaceCommand { get; }
    #endregion Commands

    public ReplaceCommunicationViewModel(Device device, IEnumerable<ICommunication> communications, object parentVm)
    {
      // All three arguments are required; one ArgumentNullException is thrown without a parameter
      // name.
      if (device == null || communications == null || parentVm == null)
        throw new ArgumentNullException();

      this._device = device;

      // Protocol names match ignoring case under the current culture, so "modbus" matches
      // "Modbus".
      _communications = communications.Where(com => string.Equals(com.ProtocolName
        , device.DeviceCommunication.ProtocolName, StringComparison.CurrentCultureIgnoreCase));

      // Any() enumerates the deferred filter; with no matching communication the view model cannot
      // be created.
      if (!_communications.Any())
        throw new InvalidOperationException();
      

      // Enabled only when the selected channel resolved to a communication that reports it can
      // replace.
      ReplaceCommand = new AsyncCommand(ReplaceCommunication
        , () => _selectedCommunication != null && _selectedCommunication.CanReplaceCommunication);

      ClosingCommand = new DelegateCommand(()=> Messenger.Default.Send(new ControlClosingMessage()));
      
      ParentViewModel = parentVm;

      // Must follow the assignment of _communications because the setter queries it; selects the
      // first channel, or null if there are no channels.
      SelectedChannel = Channels.FirstOrDefault();


      PopupOkCommand = new AsyncCommand(UnlockDevice, () => !String.IsNullOrWhiteSpace(DevicePassword), true);
      PopupCancelCommand = new DelegateCommand(() => IsPasswordPopupOpen = false);
      
    }

    private async Task ReplaceCommunication()
    {
      try
      {
        // The device takes the new communication before probing, so if a later step throws, the
        // device keeps the new channel.
        var deviceCommunication = _selectedCommunication.UpdateCommunication(_device.DeviceCommunication, SelectedChannel);
        _device.DeviceCommunication = deviceCommunication;
        
        var deviceOnlineStatus = await _device.DeviceCommunication.CheckIsOnline();

        // The version parameter is the first one carrying a VersionInfoOption; its last attribute
        // value is taken as the stored version.
        var deviceVersionParametr = _device.AllDeviceParameters.FirstOrDefault(p => p.Options?.Any(o => o is VersionInfoOption) == true);
        var deviceVersion = deviceVersionParametr?.Attributes?.Last()?.Value;
        // The firmware check runs only when a stored version exists and the device name passes
        // IsTrmDeviceName.
        if (!string.IsNullOrEmpty(deviceVersion?.ToString()) && ExtensionsClass.IsTrmDeviceName(_device.DeviceName))
        {
          var versionNumber = deviceVersion.ToString().NormalizeFirmwareVersion().Major;

          _device.IsDeviceConflict = deviceOnlineStatus == DeviceOnlineStatus.OnlineVersionMismatch;

          // For online Modbus devices, parameters are re-read and the major versions compared; a
          // stored major of 2 against a read major of 3 marks the device offline and throws into
          // the catch below.
          if (deviceOnlineStatus == DeviceOnlineStatus.Online && deviceCommunication is DeviceModbusCommunication)
          {
            var result = await _device.ReadParameters();

            // First also throws when no updated parameter carries a VersionInfoOption, which lands
            // in the same catch.
            if (versionNumber != result.UpdatedParameters.First(p => p.Options.Any(o => o is VersionInfoOption)).Value.ToString().NormalizeFirmwareVersion().Major)
            {
              _device.IsDeviceOnline = false;
              throw new Exception("wrong firmware version");
            }
          }
        }

        switch (deviceOnlineStatus)
        {
          case DeviceOnlineStatus.Online:
            {
              await _device.CheckParameterValuesForDifference();
              _device.IsDeviceOnline = true;
              this.GetService<ICurrentWindowService>().Close();
              break;
            }
          // The window stays open with the popup; PopupOkCommand then runs UnlockDevice, which
          // retries this method.
          case DeviceOnlineStatus.OnlineProtected: IsPasswordPopupOpen = true; break;
          // A version mismatch still counts as online; IsDeviceConflict was set true above only
          // for TRM-named devices with a stored version.
          case DeviceOnlineStatus.OnlineVersionMismatch: _device.IsDeviceOnline = true; this.GetService<ICurrentWindowService>().Close(); break;
          // Any other status clears both flags and reports through the parent's notification
          // service, leaving the window open.
          default:
            {
              _device.IsDeviceOnline = false;
              _device.IsDeviceConflict = false;
              DevexpressNotificationHelpers.CreateCustomJalmenexNotification(ParentViewModel.GetService<INotificationService>(),
                Resources.DeviceAdd, Resources.AddSingleDeviceErrorTxt).ShowAsync();
              break;
            }
        }
        
        // Runs after every status, including failure, so the chart receives the current connection
        // state.
        await SendChangesToChart();
      }
      catch (Exception)
      {
        DevexpressNotificationHelpers.CreateCustomJalmenexNotification(ParentViewModel.GetService<INotificationService>(),
          Resources.ParametersNotChanged, Resources.ParametersNotChangedNotification).ShowAsync();
      }
    }
    
    /// <summary>
    /// Does nothing unless the parent is a MainWindowViewModel whose graphics service is enabled,
    /// connected and started.
    /// </summary>
    private async Task SendChangesToChart()
    {
      var device = _device;
      if (device == null)
        return;

      var mainWmvm = ParentViewModel as MainWindowViewModel;

      if (mainWmvm == null)
        return;

      var graphicsUtilityService = mainWmvm.GraphicsUtilityCommunicationService;
      if (graphicsUtilityService == null)
        return;

      if (!graphicsUtilityService.IsEnabled() || !graphicsUtilityService.IsConnected() || !graphicsUtilityService.IsStarted())
        return;
      
      var message = new UpdateDeviceConnectionModel(device);
      await graphicsUtilityService.SendMessage(message);
    }

    #region Password query
    public virtual bool IsPasswordPopupOpen { get; set; }
    /// <summary>
    /// The popup closes first, and the password is set as the session password before the retry.
    /// </summary>
    async Task UnlockDevice()
    {
      try
      {
        IsPasswordPopupOpen = false;
        var passwordService = _device.DeviceCommunication.GetService<IPasswordService>();
        passwordService.CurrentSessionPassword = DevicePassword;
        // ReplaceCommunication catches its own errors, so the key is stored only when the device
        // came online and did not ask for the password again.
        await ReplaceCommunication();
        if (!_device.IsDeviceOnline || IsPasswordPopupOpen)
          return;
        
        var cs = new CryptoService();
        var pswHash = cs.GenerateHash(DevicePassword);
        _device.Key = pswHash;
      }
      catch (Exception e)
      {
        // Catches errors raised outside ReplaceCommunication, such as while setting the session
        // password or hashing.
        JalmenexLogging.LogErrorException(typeof(ReplaceCommunicationViewModel), "UnlockDevice", "", e);
        DevexpressNotificationHelpers.CreateCustomJalmenexNotification(ParentViewModel.GetService<INotificationService>(),
          Resources.ParametersNotChanged, Resources.ParametersNotChangedNotification).ShowAsync();
      }
      
    }

    public virtual string DevicePassword { get; set; }
    public ICommand PopupOkCommand { get; }
    public ICommand PopupCancelCommand { get; }
    #endregion Password query
    
    #region Content view fields
    /// <summary>
    /// Set by the SelectedChannel setter to the chosen communication's view, or null when no
    /// communication owns the channel.
    /// </summary>
    public virtual ContentControl CommunicationView { get; set; }
    #endregion Content view fields

    #region Window elements
    public ICommand ClosingCommand { get; }
    #endregion Window elements

    #region Parent ViewModel

    /// <summary>
    /// Must answer GetService for INotificationService, since every failure notification goes
    /// through it; chart updates also need it to be a MainWindowViewModel.
    /// </summary>
    public object ParentViewModel { get; set; }
    #endregion Parent ViewModel
  }
}
