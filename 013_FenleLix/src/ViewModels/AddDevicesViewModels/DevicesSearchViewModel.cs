/*
 * A WPF view model for the device search step of the add-devices flow. It lets the user pick a
 * channel and then a protocol that supports it, and it restores and saves those choices along with
 * the scan/find mode through application settings. Its search command runs either a network scan
 * or a single-device find on the selected protocol. Found devices go to the parent
 * AddDeviceMainViewModel, and the same command turns into an abort button while a search is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.XtraPrinting.Native;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Configuration;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.Messages;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.Properties;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    [POCOViewModel]
    public class DevicesSearchViewModel : ISupportParentViewModel, ICancellableSearch
    {
        /// <summary>
        /// Holds the protocols that support the current channel, in the order built by
        /// OrderProtocols, and backs the Protocols property.
        /// </summary>
        private List<ICommunication> _protocols;
        private ICommunication _selectedProtocol;
        private CommunicationChannel _selectedChannel;
        private ContentControl _currentProtocolView;
        private readonly AddDeviceMainViewModel _parentVm;
        /// <summary>
        /// A new source is created for each search. FindNetwork, the temporary abort command and
        /// CancelSearch share it, so any of them can cancel the running search.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Progress&lt;T&gt; raises ProgressChanged on the synchronization context captured when it
        /// is created, so OnProgressSearchProgressChanged runs on the thread that built this view
        /// model.
        /// </summary>
        private readonly Progress<ScanNetworkAsyncProgress> _progressSearch = new Progress<ScanNetworkAsyncProgress>();

        /// <summary>
        /// The two flags are kept as opposites by both setters, so exactly one of the scan and find
        /// groups is selected.
        /// </summary>
        private bool _isScanGroupSelected, _isFindGroupSelected;



        public object ParentViewModel { get; set; }

        public virtual Boolean SelectThis
        {
            get;
            set;
        }
        /// <summary>
        /// Handler for ControlSetFocusMessage, registered with the default messenger in the
        /// constructor.
        /// </summary>
        void SetFocus(ControlSetFocusMessage message)
        {
            this.SelectThis = true;
        }
        public virtual void LostFocus()
        {
            this.SelectThis = false;
        }

        public virtual Boolean IsScanGroupSelected
        {
            get { return _isScanGroupSelected; }
            set
            {
                // Returning early on an unchanged value means setting the same mode again raises
                // no notification and writes no setting.
                if (_isScanGroupSelected == value) return;
                _isScanGroupSelected = value;
                _isFindGroupSelected = !value;
                this.RaisePropertyChanged(vm => vm.IsScanGroupSelected);
                this.RaisePropertyChanged(vm => vm.IsFindGroupSelected);
                // The mode is persisted only for protocols that offer network scan. For the
                // others, SelectedProtocol forces find mode, and that forced choice must not
                // overwrite the user's stored preference.
                if (SelectedProtocol.IsNetworkScanAvailable)
                {
                    Settings.Default.IsFindDeviceSelected = _isFindGroupSelected;
                    Settings.Default.Save();
                }
            }
        }

        public virtual Boolean IsFindGroupSelected
        {
            get { return _isFindGroupSelected; }
            set
            {
                if (_isFindGroupSelected == value) return;
                _isFindGroupSelected = value;
                _isScanGroupSelected = !value;
                this.RaisePropertyChanged(vm => vm.IsFindGroupSelected);
                this.RaisePropertyChanged(vm => vm.IsScanGroupSelected);
                if (SelectedProtocol.IsNetworkScanAvailable)
                {
                    Settings.Default.IsFindDeviceSelected = _isFindGroupSelected;
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Channels are gathered from visible communications only. Duplicates are removed, and the
        /// rest are ordered by Priority.
        /// </summary>
        public DevicesSearchViewModel
            (IEnumerable<ICommunication> communications, AddDeviceMainViewModel parent)
        {
            this.ParentViewModel = parent;
            this._parentVm = parent;
            List<CommunicationChannel> tmpList = new List<CommunicationChannel>();
            List<ICommunication> tmpCommunications = communications.Where(c => c.Visible)
                .ToList();
            foreach (ICommunication comm in tmpCommunications)
            {
                tmpList.AddRange(comm.Channels);
            }
            Channels = tmpList.Distinct().OrderBy(ch => ch.Priority).ToList();
            Communications = tmpCommunications;
            IEnumerable<CommunicationChannel> channels = Channels ?? Channels.ToList();
            if (channels.Any())
            {
                // Restores the channel saved in settings, matched by title. If it is found, the
                // field is set directly, which skips the SelectedChannel setter's missing-protocol
                // check and its settings write.
                var channel=channels.FirstOrDefault(
                    ch => ch.Title == Settings.Default.LastSelectedChannel);
              if (channel != null)
                {
                    this._selectedChannel = channel;
                    // _selectedChannel must already be set here, because OrderProtocols filters by
                    // that field.
                    _protocols = OrderProtocols(Communications.ToList());
                    ICommunication comm = _protocols.FirstOrDefault(
                        pr => pr.Title == Settings.Default.LastSelectedProtocol);
                    this.IsProtocolVisible = _protocols.Count > 1
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                    // The saved protocol is used when its title is still present; otherwise the
                    // first ordered protocol is used. Assigning SelectedProtocol also sets the
                    // search mode and the protocol view.
                    SelectedProtocol = comm ?? Protocols.FirstOrDefault();
                }
                else
                {
                    // With no saved channel match, the setter on the first channel builds
                    // Protocols, which in turn selects a protocol.
                    SelectedChannel = channels.FirstOrDefault();
                }
            }

            // The offline channel adds a device rather than searching, so the button reads Add
            // there and Find for every other channel.
            ButtonText = _selectedChannel?.Title == Resources.OfflineChannel ? Resources.Add : Resources.Find;
            // The command can execute only while the selected protocol reports that it can search.
            SearchCommand = new AsyncCommand(FindNetwork,()=>SelectedProtocol.CanSearchDevice);
            _progressSearch.ProgressChanged += OnProgressSearchProgressChanged;
            Messenger.Default.Register<ControlSetFocusMessage>(
                this,
                SetFocus                );
        }

        public IEnumerable<ICommunication> Communications { get; private set;}

        /// <summary>
        /// Keeps the protocols whose channels include the current _selectedChannel and sorts them
        /// by title, then moves the HART protocol, if present, to the end. For example, titles B, A
        /// and the HART title become A, B, HART.
        /// </summary>
        private List<ICommunication> OrderProtocols(List<ICommunication> communications)
        {
            List<ICommunication> tmp = communications
                .Where(com => com.Channels.Contains(_selectedChannel))
                .OrderBy(prot => prot.Title)
                .ToList();
            if (tmp.Any(prot => prot.Title == Resources.HartProtocol_Name))
            {
                var res = tmp.FirstOrDefault(
                    prot => prot.Title == Resources.HartProtocol_Name);
                tmp.Remove(tmp.FirstOrDefault(
                    prot => prot.Title == Resources.HartProtocol_Name));
                tmp.Add(res);
            }
            return tmp;
        }

        public virtual IEnumerable<CommunicationChannel> Channels { get; set; }

        public List<ICommunication> Protocols
        {
            get { return _protocols; }
            private set
            {
                // The backing list is assigned before SelectedProtocol, because that setter reads
                // Protocols.Count.
                _protocols = value;
                // The saved protocol is preferred, then the first in order. On an empty list
                // SelectedProtocol becomes null.
                SelectedProtocol = value.FirstOrDefault(pr =>
                        pr.Title == Settings.Default.LastSelectedProtocol)
                                   ?? value.FirstOrDefault();
                IsProtocolVisible = _protocols.Count > 1
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                this.RaisePropertyChanged(vm => vm.Protocols);
            }
        }

        public ICommunication SelectedProtocol
        {
            get { return _selectedProtocol; }
            set
            {
                _selectedProtocol = value;
                // Protocols without network scan are forced into find mode. The others restore the
                // stored find/scan preference.
                if (SelectedProtocol.IsNetworkScanAvailable)
                {
                    if (Settings.Default.IsFindDeviceSelected)
                    {
                        IsFindGroupSelected = true;
                    }
                    else
                    {
                        IsScanGroupSelected = true;
                    }
                }
                else
                {
                    IsFindGroupSelected = true;
                }
                // Swaps in the protocol's own settings view. The visibility properties are
                // computed from SelectedProtocol, so they are notified explicitly after it.
                CurrentProtocolView = SelectedProtocol.CommonProtocolView;
                this.RaisePropertyChanged(vm => vm.SelectedProtocol);
                this.RaisePropertyChanged(vm => vm.IsScanNetworkVisible);
                this.RaisePropertyChanged(vm => vm.IsFindNetworkVisible);
                this.RaisePropertyChanged(vm => vm.IsPortVisible);
                // The protocol choice is saved only when the user actually had several to choose
                // from.
                if (Protocols.Count > 1)
                {
                    Settings.Default.LastSelectedProtocol = _selectedProtocol.Title;
                    Settings.Default.Save();
                }
            }
        }

        public virtual Visibility IsProtocolVisible { get; set; }

        /// <summary>
        /// Collapsed for protocols without network scan, so the scan option cannot be offered for
        /// them.
        /// </summary>
        public Visibility IsScanNetworkVisible
        {
            get
            {
                if (!SelectedProtocol.IsNetworkScanAvailable) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility IsFindNetworkVisible
        {
            get
            {
                if (!SelectedProtocol.IsNetworkFindAvailable) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility IsPortVisible
        {
            get
            {
                if (SelectedProtocol.PortContentControl == null) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public CommunicationChannel SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                // The field is updated before the check below. When no protocol supports the
                // channel, it keeps the new value while protocols, button text and the saved
                // channel stay as before.
                _selectedChannel = value;
                List<ICommunication> tmList = Communications
                    .Where(com => com.Channels.Contains(value))
                    .ToList();
                if (tmList.IsEmpty())
                {
                    // Serial port channels are named by their Id in the notification and all other
                    // channels by their Title.
                    object channelTitle = value is SerialPortChannel ? value.Id : value.Title;
                    _parentVm
                        ?.NotificationService.CreateCustomNotification(
                            new NotificationViewModel(
                                string.Format(Resources.MissingChannelErrorTitle, channelTitle),
                                string.Format(Resources.MissingChannelError, channelTitle),
                                false))
                        .ShowAsync();
                    return;
                }
                // Rebuilding Protocols also re-selects a protocol and updates protocol visibility.
                Protocols = OrderProtocols(tmList);
                ButtonText = _selectedChannel.Title == Resources.OfflineChannel ? Resources.Add : Resources.Find;
                this.RaisePropertyChanged(vm => vm.SelectedChannel);
                this.RaisePropertyChanged(viewModel => ButtonText);
                // The channel is saved by title, and the constructor matches it by title on the
                // next start.
                Settings.Default.LastSelectedChannel = _selectedChannel.Title;
                Settings.Default.Save();
            }
        }

        public ContentControl CurrentProtocolView
        {
            get { return _currentProtocolView; }
            set
            {
                _currentProtocolView = value;
                this.RaisePropertyChanged(vm => vm.CurrentProtocolView);
            }
        }

        public virtual ICommand SearchCommand { get; protected set; }

        /// <summary>
        /// Find is the default. Scan is used only while the scan group is selected.
        /// </summary>
        public NetworkSearchMode ScanNetworkMode
        {
            get
            {
                if (!IsScanGroupSelected) return NetworkSearchMode.Find;
                return NetworkSearchMode.Scan;
            }
        }

        public virtual string ButtonText { get; set; }

        public String TabHeaderTxt { get; set; }

        public String ChannelTxt => Resources.ChannelTxt;

        public String ProtocolSettingsTxt => Resources.ProtocolSettingsTxt;

        public String NetworkSettingsTxt => Resources.NetworkSettingsTxt;

        /// <summary>
        /// Runs one search. While it runs, the progress ring is shown, the button reads Abort, and
        /// the command is replaced by one that cancels the token. Success returns at once. A failed
        /// search sets ErrorText on the parent, and a cancelled one is only logged. The finally
        /// block restores the button, the command and the ring in every case.
        /// </summary>
        private async Task FindNetwork()
        {
            string method = ExtensionsClass.GetCurrentMethodName();
            Type type = GetType();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            JalmenexLogging.LogMethodStartingFinished(type, method);

            try
            {
                // A fresh token source per run means a cancel from an earlier search does not
                // affect this one.
                _cancellationTokenSource = new CancellationTokenSource();
                _parentVm.IsProgressRingActive = true;
                ButtonText = Resources.AbortTxt;
                // Replacing the command lets the same button abort the search in progress.
                SearchCommand = new DelegateCommand(() =>
                {
                    _cancellationTokenSource?.Cancel();
                });
                switch (ScanNetworkMode)
                {
                    case NetworkSearchMode.Scan:
                        // Returning from inside the try still runs the finally block, so the UI is
                        // reset after success too.
                        if (await ScanDevices()) return;
                        _parentVm.ErrorText = Resources.SearchErrorTxt;
                        break;
                    case NetworkSearchMode.Find:
                        if (await FindDevice()) return;
                        // For a protocol whose first channel is the offline channel, the message
                        // is the add-device error joined to the add text with a '|' separator;
                        // otherwise it is the single-device search error.
                        _parentVm.ErrorText = SelectedProtocol.Channels.FirstOrDefault()?.Title ==
                                              Resources.OfflineChannel
                            ? Resources.AddSingleDeviceErrorTxt + "|" + Resources.DeviceAdd
                            : Resources.SearchSingleDeviceErrorTxt;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(ScanNetworkMode));
                }
            }
            catch (TaskCanceledException canceledException)
            {
                // TaskCanceledException derives from OperationCanceledException, so it has to be
                // caught first. Both only log and leave ErrorText unchanged.
                JalmenexLogging.LogErrorException(type, method, canceledException.CancellationToken.ToString(), canceledException);
            }
            catch (OperationCanceledException operationCanceledException)
            {
                JalmenexLogging.LogErrorException(type, method, operationCanceledException.CancellationToken.ToString(), operationCanceledException);
            }
            finally
            {
                // Restores Add or Find for the current channel and a fresh search command in place
                // of the abort one.
                ButtonText = SelectedChannel.Title == Resources.OfflineChannel ? Resources.Add : Resources.Find; 
                SearchCommand = new AsyncCommand(FindNetwork,()=>SelectedProtocol.CanSearchDevice);
                _parentVm.IsProgressRingActive = false;
                JalmenexLogging.LogMethodStartingFinished(type, method, "", false);
                sw.Stop();
                JalmenexLogging.LogElapsedTime(type, method, sw.Elapsed);
            }
        }
        
        /// <summary>
        /// Reports success when the protocol returns a non-empty result. Devices delivered through
        /// _progressSearch are added to the parent as they arrive by
        /// OnProgressSearchProgressChanged, not from the returned collection.
        /// </summary>
        private async Task<Boolean> ScanDevices(string password="")
        {
            try
            {
                // Cancellation is passed on to the cancellation catches in FindNetwork; any other
                // exception from the protocol is logged and turned into false here.
                if ((await SelectedProtocol.ScanNetworkAsync(SelectedChannel, password, _progressSearch, _cancellationTokenSource.Token)).Any())
                {
                    return true;
                }
                return false;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                JalmenexLogging.LogErrorException(GetType(), nameof(ScanDevices), exception.Message, exception);
                return false;
            }
        }

        /// <summary>
        /// A non-null device is handed to the parent and counts as success. A null result means
        /// nothing was found, and FindNetwork then sets the error text.
        /// </summary>
        private async Task<Boolean> FindDevice(string password = "")
        {
            try
            {
                Device tmpDev = await SelectedProtocol.FindDeviceAsync(SelectedChannel, password, _cancellationTokenSource.Token);
                if (tmpDev != null)
                {
                    _parentVm.AddDevice(tmpDev);
                    return true;
                }
                return false;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                JalmenexLogging.LogErrorException(GetType(), nameof(FindDevice), exception.Message, exception);
                return false;
            }
        }
        

        /// <summary>
        /// Adds each device reported by scan progress to the parent view model as soon as it
        /// arrives.
        /// </summary>
        private void OnProgressSearchProgressChanged(object sender, ScanNetworkAsyncProgress e)
        {
            _parentVm.AddDevice(e.Device);
        }

        /// <inheritdoc />
        public void CancelSearch()
        {
            // The null check covers a call made before any search has created a token source.
            _cancellationTokenSource?.Cancel();
        }
    }
}
