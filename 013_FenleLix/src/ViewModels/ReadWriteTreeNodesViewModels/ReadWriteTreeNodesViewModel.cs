/*
 * Reads or writes device parameters chosen from a parameter tree, for every currently selected
 * device. The work starts either from four Action properties that take a single parameter or a
 * catalog, or from four key-gesture messages that carry item ids. A catalog is flattened into its
 * own parameters plus those of all nested subcatalogues. For message ids, each device resolves the
 * ids against its own parameters or catalogue tree. Every device then gets its own read or write
 * queued through the parent's IDispatcherService with BeginInvoke, so the handlers return before
 * any device traffic happens. The selection is kept from the latest DeviceSelectionChangedMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;
using PluginsCommonAccessLibrary.Messages;

namespace FenleLix.ViewModels.ReadWriteTreeNodesViewModels
{
    [POCOViewModel]
    public class ReadWriteTreeNodesViewModel
    {
        public Object ParentViewModel { get; set; }
        /// <summary>
        /// Empty until the first DeviceSelectionChangedMessage arrives, so any action or message
        /// before that sends nothing.
        /// </summary>
        private IEnumerable<DeviceViewModel> SelectedDevices { get; set; } = Enumerable.Empty<DeviceViewModel>();

        /// <summary>
        /// Looked up from the parent object on every access through the DevExpress GetService
        /// extension rather than being cached.
        /// </summary>
        public IDispatcherService DispatcherService => ParentViewModel.GetService<IDispatcherService>();

        public Action<Parameter> ReadParameterAction => ReadParameter;
        public Action<Parameter> WriteParameterAction => WriteParameter;
        public Action<ParameterCatalogue> ReadCatalogAction => ReadCatalog;
        public Action<ParameterCatalogue> WriteCatalogAction => WriteCatalog;
        
        public ReadWriteTreeNodesViewModel(Object parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // All five registrations use the default messenger with this instance as recipient.
            // The key-gesture handlers therefore see the selection set by the first one.
            Messenger.Default.Register<DeviceSelectionChangedMessage>(this, OnDeviceSelectionChangedMessage);
            Messenger.Default.Register<ReadTreeNodeParametersMessage>(this, ReadParametersByKeyGesture);
            Messenger.Default.Register<WriteTreeNodeParametersMessage>(this, WriteParametersByKeyGesture);
            Messenger.Default.Register<ReadTreeNodeCatalogsMessage>(this, ReadCatalogsByKeyGesture);
            Messenger.Default.Register<WriteTreeNodeCatalogsMessage>(this, WriteCatalogsByKeyGesture);
        }

        public static ReadWriteTreeNodesViewModel Create(Object parentViewModel)
        {
            return ViewModelSource.Create(() => new ReadWriteTreeNodesViewModel(parentViewModel));
        }
        private void OnDeviceSelectionChangedMessage(DeviceSelectionChangedMessage message)
        {
            SelectedDevices = message.Devices;
        }
        private void ReadParameter(Parameter parameter)
        {
            // One dispatcher job per selected device, each with its own one-item list holding the
            // same Parameter object.
            foreach (var device in SelectedDevices)
                DispatcherService.BeginInvoke(async () =>
                    await device.ReadParameters(new List<Parameter>{parameter}.AsReadOnly()));
        }
        private void WriteParameter(Parameter parameter)
        {
            foreach (var device in SelectedDevices)
                DispatcherService.BeginInvoke(async () =>
                    await device.WriteParameters(new List<Parameter>{parameter}.AsReadOnly()));
        }
        private void ReadCatalog(ParameterCatalogue catalog)
        {
            // The flattened list is built once and shared by every device's job; each job wraps
            // the same list with AsReadOnly.
            List<Parameter> parameters = GetCatalogParameters(catalog);

            foreach (var device in SelectedDevices)
                DispatcherService.BeginInvoke(async () =>
                    await device.ReadParameters(parameters.AsReadOnly()));
        }
        private void WriteCatalog(ParameterCatalogue catalog)
        {
            List<Parameter> parameters = GetCatalogParameters(catalog);

            foreach (var device in SelectedDevices)
                DispatcherService.BeginInvoke(async () =>
                    await device.WriteParameters(parameters.AsReadOnly()));
        }

        /// <summary>
        /// Depth-first flattening: a catalog's own parameters come first, then each subcatalogue's
        /// in order. For example, catalog A with p1 and p2, whose subcatalogue B holds p3 and has a
        /// subcatalogue C with p4, gives p1, p2, p3, p4. No duplicates are removed.
        /// </summary>
        private static List<Parameter> GetCatalogParameters(ParameterCatalogue catalog)
        {
            var parameters = new List<Parameter>();
            parameters.AddRange(catalog.Parameters);

            foreach (var parameterCatalogue in catalog.SubCatalogues)
            {
                parameters.AddRange(GetCatalogParameters(parameterCatalogue));
            }

            return parameters;
        }

        private void ReadParametersByKeyGesture(ReadTreeNodeParametersMessage message)
        {
            // A null or empty id list ends the handler before any device is touched.
            if (message.ItemsGuids is null || !message.ItemsGuids.Any())
                return;

            foreach (var device in SelectedDevices)
                ReadParameters(message.ItemsGuids, device);
        }
        
        private void ReadParameters(List<object> parametersGuid, DeviceViewModel device)
        {
            // Ids are resolved separately for each device against that device's own parameters.
            // Ids it lacks are skipped, and the possibly empty list is still dispatched.
            var parameters = new List<Parameter>();

            foreach (var parameterGuid in parametersGuid)
            {
                GetParameterByGuid(parameters, parameterGuid, device);
            }

            DispatcherService.BeginInvoke(async () => await device.ReadParameters(parameters.AsReadOnly()));
        }

        private void WriteParametersByKeyGesture(WriteTreeNodeParametersMessage message)
        {
            if (message.ItemsGuids is null || !message.ItemsGuids.Any())
                return;

            foreach (var device in SelectedDevices)
                WriteParameters(message.ItemsGuids, device);
        }

        private void WriteParameters(List<object> parametersGuid, DeviceViewModel device)
        {
            var parameters = new List<Parameter>();

            foreach (var parameterGuid in parametersGuid)
            {
                GetParameterByGuid(parameters, parameterGuid, device);
            }
            
            DispatcherService.BeginInvoke(async () => await device.WriteParameters(parameters.AsReadOnly()));
        }

        private static void GetParameterByGuid(List<Parameter> result, object parameterGuid, DeviceViewModel device)
        {
            // Each Id is compared with Equals against the raw message object, so a match needs the
            // same value in a comparable type.
            var parameter = device.Device.AllDeviceParameters.FirstOrDefault(param => param.Id.Equals(parameterGuid));
            if (parameter is not null)//Может быть null например если устройство не активно или не определены параметры
                result.Add(parameter);
        }

        private void ReadCatalogsByKeyGesture(ReadTreeNodeCatalogsMessage message)
        {
            if (message.ItemsGuids is null || !message.ItemsGuids.Any())
                return;

            foreach (var device in SelectedDevices)
                ReadCatalogs(message.ItemsGuids, device);
        }

        private void ReadCatalogs(List<object> parametersGuid, DeviceViewModel device)
        {
            // Each id is looked up in this device's catalogue tree; ids with no matching catalog
            // add nothing.
            var catalogues = new List<ParameterCatalogue>();

            foreach (var parameterGuid in parametersGuid)
                GetCatalogByGuid(catalogues, parameterGuid, device);

            var parameters = new List<Parameter>();
            // The found catalogs are flattened one after another. If one found catalog lies inside
            // another, its parameters appear twice.
            foreach (var catalog in catalogues) 
                parameters.AddRange(GetCatalogParameters(catalog));
            
            DispatcherService.BeginInvoke(async () => await device.ReadParameters(parameters.AsReadOnly()));
        }

        private void WriteCatalogsByKeyGesture(WriteTreeNodeCatalogsMessage message)
        {
            if (message.ItemsGuids is null || !message.ItemsGuids.Any())
                return;

            foreach (var device in SelectedDevices)
                WriteCatalogs(message.ItemsGuids, device);
        }
        
        private void WriteCatalogs(List<object> parametersGuid, DeviceViewModel device)
        {
            var catalogues = new List<ParameterCatalogue>();
            foreach (var parameterGuid in parametersGuid)
            {
                GetCatalogByGuid(catalogues, parameterGuid, device);
            }

            var parameters = new List<Parameter>();
            foreach (var catalog in catalogues) 
                parameters.AddRange(GetCatalogParameters(catalog));
            
            DispatcherService.BeginInvoke(async () => await device.WriteParameters(parameters.AsReadOnly()));
        }

        private static void GetCatalogByGuid(List<ParameterCatalogue> result, object catalogGuid, DeviceViewModel device)
        {
            // The search starts below the device's root catalogue, so an id equal to the root's
            // own Id is never matched.
            ParameterCatalogue catalog = GetParameterCatalogByGuid(device.Device.RootParameterCatalogue, catalogGuid);
            if (catalog is not null)
                result.Add(catalog);
        }

        /// <summary>
        /// Looks at the direct subcatalogues first and returns the first whose Id matches.
        /// Otherwise it recurses into each subcatalogue in order and returns the first non-null
        /// result. The lazy Select stops at the first hit, and null means no match anywhere below.
        /// </summary>
        private static ParameterCatalogue GetParameterCatalogByGuid(ParameterCatalogue parentCatalog, object catalogGuid)
        {
            if (parentCatalog.SubCatalogues.Any(subCatalog => subCatalog.Id.Equals(catalogGuid)))
                return parentCatalog.SubCatalogues.FirstOrDefault(subCatalog => subCatalog.Id.Equals(catalogGuid));

            return parentCatalog.SubCatalogues.Select(subCatalog => GetParameterCatalogByGuid(subCatalog, catalogGuid))
                .FirstOrDefault(targetCatalog => targetCatalog != null);
        }
    }
}
