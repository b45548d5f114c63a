/*
 * Moves parameter values between devices through one shared Clipboard, driven by the action
 * delegates a view binds to or by messages from the device tree. Copy steps clear the clipboard
 * and fill it with parameters or catalogues. Paste steps read Clipboard.Head and write values onto
 * matching targets, pairing catalogue contents by position and checking IsCopyAvailable and
 * IsPasteAvailable before each write. Key-gesture handlers resolve tree node ids against
 * SelectedDevices, which only a DeviceSelectionChangedMessage sets. Failed pastes show a
 * notification through the parent view model's INotificationService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleLix.InfrastructureLayer.Adapters;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Helpers;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Messages;
using PluginsCommonAccessLibrary.Messages;

namespace FenleLix.ViewModels.ClipboardViewModels
{
    [POCOViewModel]
    public class ClipboardViewModel : ISupportParentViewModel
    {
        /// <summary>
        /// Picks a paste helper by communication protocol name when a whole device is pasted.
        /// </summary>
        private readonly IDevicePasteHelperFactory _devicePasteHelperFactory;
        
        /// <summary>
        /// These four delegates ignore their Device argument and work on the clipboard alone.
        /// </summary>
        public Action<Parameter, Device> CopyParameterAction => (parameter, device) => CopyParameterToClipboard(parameter);

        public Action<Parameter, Device> PasteParameterAction => (parameter, device) => PasteParameterFromClipboard(parameter);

        public Action<ParameterCatalogue, Device> CopyParametersAction => (catalog, device) => CopyParametersToClipboard(catalog);

        public Action<ParameterCatalogue, Device> PasteParametersAction => (catalog, device) => PasteParametersFromClipboard(catalog);

        /// <summary>
        /// Shared by every copy and paste path here. Parameter pastes read only Head, while device
        /// paste hands the whole clipboard to a helper.
        /// </summary>
        public Clipboard Clipboard { get; }

        private IEnumerable<DeviceViewModel> SelectedDevices { get; set; } = Enumerable.Empty<DeviceViewModel>();

        public object ParentViewModel { get; set; }

        /// <summary>
        /// Resolved from ParentViewModel on each access, so the parent must expose this service by
        /// the time an error is shown.
        /// </summary>
        public INotificationService NotificationService => ParentViewModel.GetService<INotificationService>();

        public ClipboardViewModel(object parentViewModel, IDevicePasteHelperFactory devicePasteHelperFactory)
        {
            _devicePasteHelperFactory = devicePasteHelperFactory ?? throw new ArgumentNullException(nameof(devicePasteHelperFactory));
            ParentViewModel = parentViewModel;
            // Registration uses this instance as recipient; copy and paste by key gesture act on
            // SelectedDevices, which is empty until a selection message arrives.
            Messenger.Default.Register<DeviceSelectionChangedMessage>(this, OnDeviceSelectionChangedMessage);
            Messenger.Default.Register<CopyTreeNodeParametersMessage>(this, CopyParametersByKeyGesture);
            Messenger.Default.Register<PasteTreeNodeParametersMessage>(this, PasteParametersByKeyGesture);
            Messenger.Default.Register<CopyTreeNodeCatalogsMessage>(this, CopyCatalogsByKeyGesture);
            Messenger.Default.Register<PasteTreeNodeCatalogsMessage>(this, PasteCatalogsByKeyGesture);
            Messenger.Default.Register<DeviceCopyMessage>(this, CopyDevice);
            Messenger.Default.Register<DevicePasteMessage>(this, PasteDevice);
            Clipboard = new Clipboard();
        }

        public static ClipboardViewModel Create(object parentViewModel, IDevicePasteHelperFactory devicePasteHelperFactory)
        => ViewModelSource.Create(() => new ClipboardViewModel(parentViewModel, devicePasteHelperFactory));

        private void OnDeviceSelectionChangedMessage(DeviceSelectionChangedMessage message)
        {
            // Replaces the device set that all key-gesture copy and paste handlers iterate.
            SelectedDevices = message.Devices;
        }

        private void CopyDevice(DeviceCopyMessage message)
        {
            // Replaces the clipboard contents with every parameter of the device, in
            // AllDeviceParameters order.
            Clipboard.Clear();
            foreach (var parameter in message.Device.Device.AllDeviceParameters)
            {
                Clipboard.Add(parameter);
            }
        }

        private void PasteDevice(DevicePasteMessage message)
        {
            var hasError = false;
            foreach (var device in message.Devices)
            {
                var pasteHelper = _devicePasteHelperFactory.GetDevicePasteHelper(device.Device.DeviceCommunication.ProtocolName, Clipboard);
                // The flag is OR-ed across devices and also passed into each helper, so a later
                // helper receives the combined result of the earlier ones.
                hasError |= pasteHelper.PasteFromClipboard(device.Device, hasError);
            }

            if (!hasError)
            {
                ShowErrorNotification();
            }
        }

        private void CopyParameterToClipboard(Parameter parameter)
        {
            Clipboard.Clear();
            Clipboard.Add(parameter);
        }

        private void PasteParameterFromClipboard(Parameter parameter)
        {
            // If Head is null, the parameter's value is set to null.
            parameter.Value = Clipboard.Head?.GetValue();
        }

        private void CopyParametersToClipboard(ParameterCatalogue catalog)
        {
            Clipboard.Clear();
            Clipboard.Add(catalog);
        }

        private void PasteParametersFromClipboard(ParameterCatalogue catalog)
        {
            // Dispatches on what was copied: a single parameter goes to the matching slot, and a
            // catalogue is merged by position. An empty clipboard does nothing.
            if (Clipboard.Length > 0 && Clipboard.Head is Parameter)
            {
                PasteSingleParameterToCatalog(catalog);
            }
            else if (Clipboard.Length > 0 && Clipboard.Head is ParameterCatalogue)
            {
                PasteParametersFromCatalog(catalog);
            }
        }

        private void PasteSingleParameterToCatalog(ParameterCatalogue catalog)
        {
            var parentCatalog = Clipboard.Head?.GetParent();
            if (parentCatalog == null)
            {
                return;
            }

            // Finds the position of the copied parameter within its own parent catalogue. For
            // example, if it is the third parameter there, TakeWhile counts two and the value
            // lands on catalog.Parameters[2].
            var currentParameterIndex =
                        parentCatalog.Parameters
                            .TakeWhile(parameter => parameter.Id != (Guid)Clipboard.Head.GetId())
                            .Count();

            // Skips the paste when the target has no parameter at that position or refuses the
            // copied one.
            if (currentParameterIndex >= catalog.Parameters.Count
                || !catalog.Parameters[currentParameterIndex].IsPasteAvailable(Clipboard.Head as Parameter))
            {
                return;
            }

            catalog.Parameters[currentParameterIndex].Value = Clipboard.Head?.GetValue();
        }

        private void PasteParametersFromCatalog(ParameterCatalogue catalog)
        {
            PasteCatalogs(catalog, Clipboard.Head as ParameterCatalogue);
        }

        /// <summary>
        /// catalog1 is the target and catalog2 the source. Subcatalogues are merged first,
        /// recursively, and then the catalogue's own parameters.
        /// </summary>
        private void PasteCatalogs(ParameterCatalogue catalog1, ParameterCatalogue catalog2)
        {
            // Only positions present in both catalogues are paired. For example, with 3 target
            // subcatalogues and 2 source ones, indices 0 and 1 recurse and the third target stays
            // untouched. Parameters below are paired the same way.
            var countValues = catalog1.SubCatalogues.Count >= catalog2.SubCatalogues.Count ? catalog2.SubCatalogues.Count : catalog1.SubCatalogues.Count;
            for (var i = 0; i < countValues; i++)
            {
                PasteCatalogs(catalog1.SubCatalogues[i], catalog2.SubCatalogues[i]);
            }

            var countParameters = catalog1.Parameters.Count >= catalog2.Parameters.Count ? catalog2.Parameters.Count : catalog1.Parameters.Count;
            for (var i = 0; i < countParameters; i++)
            {
                if (catalog2.Parameters[i].IsCopyAvailable() && catalog1.Parameters[i].IsPasteAvailable(catalog2.Parameters[i]))
                {
                    catalog1.Parameters[i].Value = catalog2.Parameters[i].Value;
                }
            }
        }

        private void CopyParametersByKeyGesture(CopyTreeNodeParametersMessage message)
        {
            if (message.ItemsGuids == null || !message.ItemsGuids.Any())
            {
                return;
            }

            // The clipboard is cleared once before the loop, so entries added for a device that
            // fails partway remain in it. The loop stops at the first device where every id was
            // found.
            Clipboard.Clear();
            foreach (var device in SelectedDevices)
            {
                if (CopyParameters(message.ItemsGuids, device))
                {
                    return;
                }
            }
        }

        private bool CopyParameters(List<object> parametersGuid, DeviceViewModel device)
        {
            // The && short-circuit stops lookups after the first missing id. For ids a, b and c
            // with b absent, a is added, b fails and c is never looked up.
            return parametersGuid.Aggregate(true, (current, guid) => current && CopyParameterByGuid(guid, device));
        }

        private bool CopyParameterByGuid(object parameterGuid, DeviceViewModel device)
        {
            var parameter = device.Device.AllDeviceParameters.FirstOrDefault(param => param.Id.Equals(parameterGuid));
            if (parameter == null)
            {
                return false;
            }
            Clipboard.Add(parameter);
            return true;
        }
        
        private void PasteParametersByKeyGesture(PasteTreeNodeParametersMessage message)
        {
            if (message.ItemsGuids != null 
                && message.ItemsGuids.Any() 
                && Clipboard.Length > 0)
            {
                // Stops at the first device that returns false, and later devices are left
                // unchanged.
                foreach (var device in SelectedDevices)
                {
                    if (!PasteParameters(message.ItemsGuids, device))
                    {
                        return;
                    }
                }
            }
        }

        private bool PasteParameters(List<object> parametersGuid, DeviceViewModel device)
        {
            return parametersGuid.Aggregate(true, (current, guid) => current && PasteParameterByGuid(guid, device));
        }

        /// <summary>
        /// Returns false only when the id is missing or the paste throws. A refused paste shows the
        /// notification but still returns true, so the loop moves on to the next device.
        /// </summary>
        private bool PasteParameterByGuid(object parameterGuid, DeviceViewModel device)
        {
            var parameter = device.Device.AllDeviceParameters.FirstOrDefault(param => param.Id.Equals(parameterGuid));
            if (parameter == null)
            {
                return false;
            }

            try
            {
                if (parameter.IsPasteAvailable(Clipboard.Head as Parameter))
                {
                    parameter.Value = Clipboard.Head?.GetValue();
                }
                else
                {
                    ShowErrorNotification();
                }
            }
            catch (Exception)
            {
                ShowErrorNotification();
                return false;
            }

            return true;
        }

        private void CopyCatalogsByKeyGesture(CopyTreeNodeCatalogsMessage message)
        {
            if (message.ItemsGuids == null || !message.ItemsGuids.Any())
            {
                return;
            }

            Clipboard.Clear();
            foreach (var device in SelectedDevices)
            {
                if (CopyCatalogs(message.ItemsGuids, device))
                {
                    return;
                }
            }
        }

        private bool CopyCatalogs(List<object> catalogsGuid, DeviceViewModel device)
        {
            return catalogsGuid.Aggregate(true, (current, guid) => current && CopyCatalogByGuid(guid, device));
        }

        private bool CopyCatalogByGuid(object catalogGuid, DeviceViewModel device)
        {
            var catalog = GetParameterCatalogByGuid(SelectedDevices.FirstOrDefault().Device.RootParameterCatalogue, catalogGuid);
            if (catalog == null)
            {
                return false;
            }
            Clipboard.Add(catalog);
            return true;
        }

        private void PasteCatalogsByKeyGesture(PasteTreeNodeCatalogsMessage message)
        {
            // Same dispatch as PasteParametersFromClipboard, but the target catalogue is found
            // from the message ids.
            if (Clipboard.Length > 0 && Clipboard.Head is Parameter)
            {
                PasteSingleParameterToCatalogByKeyGesture(message.ItemsGuids);
            }
            else if (Clipboard.Length > 0 && Clipboard.Head is ParameterCatalogue)
            {
                PasteParametersFromCatalogByKeyGesture(message.ItemsGuids);
            }
        }

        private void PasteSingleParameterToCatalogByKeyGesture(List<object> catalogsGuid)
        {
            // Only the first id in the message is used, and it is looked up in the first selected
            // device's catalogue tree.
            var catalog =
                GetParameterCatalogByGuid(
                    SelectedDevices.FirstOrDefault().Device.RootParameterCatalogue,
                    catalogsGuid.FirstOrDefault());
            var parentCatalog = Clipboard.Head.GetParent();
            if (parentCatalog == null)
            {
                return;
            }

            var currentParameterIndex =
                        parentCatalog.Parameters
                            .TakeWhile(parameter => parameter.Id != (Guid)Clipboard.Head.GetId())
                            .Count();

            // The lookup and the write sit inside the try, so an index beyond the target's
            // parameters ends in the notification rather than an exception.
            try
            {
                if (catalog.Parameters[currentParameterIndex].IsPasteAvailable(Clipboard.Head as Parameter))
                {
                    catalog.Parameters[currentParameterIndex].Value = Clipboard.Head?.GetValue();
                }
                else
                {
                    ShowErrorNotification();
                }
            }
            catch (Exception)
            {
                ShowErrorNotification();
            }
        }

        private void PasteParametersFromCatalogByKeyGesture(List<object> catalogsGuid)
        {
            var catalog =
                GetParameterCatalogByGuid(
                    SelectedDevices.FirstOrDefault().Device.RootParameterCatalogue,
                    catalogsGuid.FirstOrDefault());
            var parameterCatalog = Clipboard.Head as ParameterCatalogue;

            // Catalogue depths, counted from 0, must match before any value is copied. A mismatch
            // only shows the notification.
            var debuth1 = ParameterCatalogHelper.GetCatalogDepth(catalog, 0);
            var depth2 = ParameterCatalogHelper.GetCatalogDepth(parameterCatalog, 0);
            if (debuth1 != depth2)
            {
                ShowErrorNotification();
                return;
            }

            // The notification also appears when the merge wrote no value at all.
            if (!PasteCatalogsByKeyGesture(catalog, parameterCatalog))
            {
                ShowErrorNotification();
            }
        }

        private bool PasteCatalogsByKeyGesture(ParameterCatalogue catalog1, ParameterCatalogue catalog2)
        {
            // Becomes true if any parameter at any level of the merge was written.
            var isPasted = false;

            var countValues = catalog1.SubCatalogues.Count >= catalog2.SubCatalogues.Count ? catalog2.SubCatalogues.Count : catalog1.SubCatalogues.Count;
            for (var i = 0; i < countValues; i++)
            {
                isPasted |= PasteCatalogsByKeyGesture(catalog1.SubCatalogues[i], catalog2.SubCatalogues[i]);
            }

            var countParameters = catalog1.Parameters.Count >= catalog2.Parameters.Count ? catalog2.Parameters.Count : catalog1.Parameters.Count;
            for (var i = 0; i < countParameters; i++)
            {
                if (catalog2.Parameters[i].IsCopyAvailable() && catalog1.Parameters[i].IsPasteAvailable(catalog2.Parameters[i]))
                {
                    catalog1.Parameters[i].Value = catalog2.Parameters[i].Value;
                    isPasted = true;
                }
            }

            return isPasted;
        }

        /// <summary>
        /// Direct children are checked before descending, and then each subtree is searched
        /// depth-first in order. The catalogue passed in is never matched itself, and null is
        /// returned when no descendant has the id.
        /// </summary>
        private ParameterCatalogue GetParameterCatalogByGuid(ParameterCatalogue parentCatalog, object catalogGuid)
        {
            if (parentCatalog.SubCatalogues.Any(subCatalog => subCatalog.Id.Equals(catalogGuid)))
            {
                return parentCatalog.SubCatalogues.FirstOrDefault(subCatalog => subCatalog.Id.Equals(catalogGuid));
            }

            return parentCatalog.SubCatalogues
                .Select(subCatalog => GetParameterCatalogByGuid(subCatalog, catalogGuid))
                .FirstOrDefault(targetCatalog => targetCatalog != null);
        }

        private void ShowErrorNotification()
        {
            // Every failure path here shows this same paste-error message. ShowAsync is not
            // awaited, so the caller continues at once.
            var vm = new NotificationViewModel(Resources.PasteValuesErrorTitle, Resources.PasteValuesErrorMessage, false);
            var notification = NotificationService.CreateCustomNotification(vm);
            notification.ShowAsync();
        }
    }
}
