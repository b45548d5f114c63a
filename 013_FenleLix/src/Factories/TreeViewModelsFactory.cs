/*
 * Builds the view-model tree shown for a device's parameter catalogue and attaches a context menu
 * to every node. ConstructTree walks the ParameterCatalogue recursively, turning each parameter
 * into a ParameterViewModel and each folder into a ParameterCatalogueViewModel whose children are
 * its sub-folder view models followed by its parameter view models. Each menu item is a
 * TreeContextCommand whose execute delegate forwards to an action taken at construction from the
 * clipboard, read/write or expand/collapse view models, or to the graphics utility service. Its
 * can-execute predicate reads live device and parameter state each time it is queried. The read,
 * write and paste checks walk the model catalogue, while collecting parameters for the watch list
 * walks the view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Configurer.CommonObjects.CommunicationClasses;
using FenleLix.Frameworks.UserInterface;
using DevExpress.Mvvm;
using FenleLix.Localization.Properties;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Helpers;
using PluginsCommonAccessLibrary;
using Configurer.CommonObjects.ProjectClasses;
using FenleLix.Classes;
using FenleLix.ViewModels.ClipboardViewModels;
using FenleLix.ViewModels.TreeViewModels;
using System.Linq;
using System.Windows.Media;
using FenleLix.Frameworks.ViewModels;
using FenleLix.ViewModels;
using FenleLix.ViewModels.ExpandCollapseTreeNodesViewModels;
using FenleLix.ViewModels.ReadWriteTreeNodesViewModels;
using CommonFileConfigurationCommunication.Communications;
using Jalmenex.GraphicsUtility.Services;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.UI.Framework.Converters;

namespace FenleLix.Factories
{
    /// <summary>
    /// фабрика для создания TreeViewModel
    /// </summary>
    public class TreeViewModelsFactory
    {
        /// <summary>
        /// Default value-typing factory, used by ConstructTree whenever the caller passes no
        /// factory of its own.
        /// </summary>
        private readonly ITypableValueFactory _typableFacory;
        /// <summary>
        /// Kept as well as its actions because the paste predicates read its Clipboard (Head and
        /// Length) at the moment the menu is queried.
        /// </summary>
        private readonly ClipboardViewModel _clipboardViewModel;
        /// <summary>
        /// Kept as well as its actions because CanAddParameterToChart reads its ParentViewModel to
        /// reach the main window view model.
        /// </summary>
        private readonly ReadWriteTreeNodesViewModel _readWriteTreeNodesViewModel;
        private readonly ExpandCollapseTreeNodesViewModel _expandCollapseTreeNodesViewModel;
        /// <summary>
        /// Graphics utility link used by the add-to-chart item and, through IsConnected, to disable
        /// adding parameters to the watch list while a chart session is connected.
        /// </summary>
        private readonly IGraphicsUtilityCommunicationService _graphicsUtilityCommunicationService;
        /// <summary>
        /// Supplied by the caller and invoked once per parameter, both by a parameter's own watch
        /// item and once for each collected parameter by a catalogue's watch item.
        /// </summary>
        private readonly Action<Parameter, Device> _addParameterAction;
        /// <summary>
        /// The following delegates are copied out of the helper view models once, in the
        /// constructor; the menus call these stored references, so assigning a new delegate to
        /// those view-model properties afterwards does not change what existing or newly built
        /// menus invoke.
        /// </summary>
        private readonly Action<Parameter, Device> _copyParameterAction;
        private readonly Action<Parameter, Device> _pasteParameterAction;
        private readonly Action<ParameterCatalogue, Device> _copyParametersAction;
        private readonly Action<ParameterCatalogue, Device> _pasteParametersAction;
        private readonly Action<Parameter> _readParameterAction;
        private readonly Action<Parameter> _writeParameterAction;
        private readonly Action<ParameterCatalogue> _readCatalogAction;
        private readonly Action<ParameterCatalogue> _writeCatalogAction;
        private readonly Action _collapseAllNodesAction;
        private readonly Action _expandAllNodesAction;


        /// <summary>
        /// Command-to-type registrations keyed by the delegate itself, so two delegates count as
        /// the same key only when they are equal by delegate equality (same target and method).
        /// </summary>
        private Dictionary<Action, Type> _commands = new Dictionary<Action, Type>();

        /// <summary>
        /// The clipboard, read/write and expand/collapse view models are dereferenced immediately
        /// below, so each of them must be non-null or construction throws.
        /// </summary>
        public TreeViewModelsFactory(ITypableValueFactory typableFactory,
                                     Action<Parameter, Device> addParameterAction, 
                                     ClipboardViewModel clipboardViewModel,
                                     ReadWriteTreeNodesViewModel readWriteTreeNodesViewModel,
                                     ExpandCollapseTreeNodesViewModel expandCollapseTreeNodesViewModel,
                                     IEnumerable<Tuple<Action,Type>> commands,
                                     IGraphicsUtilityCommunicationService graphicsUtilityCommunicationService)
        {
            _typableFacory = typableFactory;
            _addParameterAction = addParameterAction;
            _clipboardViewModel = clipboardViewModel;
            _readWriteTreeNodesViewModel = readWriteTreeNodesViewModel;
            _expandCollapseTreeNodesViewModel = expandCollapseTreeNodesViewModel;
            // Clipboard copy and paste come in two forms: one for a single parameter and one for a
            // whole catalogue, each also given the device.
            _copyParameterAction = _clipboardViewModel.CopyParameterAction;
            _pasteParameterAction = _clipboardViewModel.PasteParameterAction;
            _copyParametersAction = _clipboardViewModel.CopyParametersAction;
            _pasteParametersAction = _clipboardViewModel.PasteParametersAction;
            // Read and write likewise have single-parameter and catalogue forms; these take no
            // device argument.
            _readParameterAction = 
                _readWriteTreeNodesViewModel.ReadParameterAction;
            _writeParameterAction = _readWriteTreeNodesViewModel.WriteParameterAction;
            _readCatalogAction = _readWriteTreeNodesViewModel.ReadCatalogAction;
            _writeCatalogAction = _readWriteTreeNodesViewModel.WriteCatalogAction;
            // Expand and collapse act on the whole tree and take no arguments, which is why every
            // node gets identical items for them.
            _collapseAllNodesAction = _expandCollapseTreeNodesViewModel.CollapseAllNodesAction;
            _expandAllNodesAction = _expandCollapseTreeNodesViewModel.ExpandAllNodesAction;

            _graphicsUtilityCommunicationService = graphicsUtilityCommunicationService;

            // A null or empty sequence leaves the dictionary empty. For duplicate actions the
            // indexer assignment overwrites, so the last tuple's type wins.
            if (commands != null && commands.Any())
            {
                foreach (var command in commands)
                {
                    _commands[command.Item1] = command.Item2;
                }
            }
        }

        /// <summary>
        /// Создает типизированное дерево параметров
        /// </summary>
        /// <param name="rootCatalog">параметры</param>
        /// <param name="device">устройство, для которого создается дерево</param>
        /// <param name="typableFactory">Фабрика типизации значений</param>
        /// <returns></returns>
        public ParameterCatalogueViewModel ConstructTree(ParameterCatalogue rootCatalog, 
                                                         Device device, 
                                                         ITypableValueFactory typableFactory = null)
        {
            // A factory passed here overrides the constructor one for this tree only; the same
            // factory is handed to every node built during the recursion.
            return RecursiveCatalogCreation(rootCatalog, typableFactory ?? _typableFacory, device);
        }

        /// <summary>
        /// Добавить команду для регистрации её для создаваемых TreeViewModel
        /// </summary>
        /// <param name="command">Команда</param>
        /// <param name="type">Тип нужный для добавления команды</param>
        public void RegisterCommand(Action command, Type type)
        {
            // Indexer assignment: registering an action that is already present replaces its type
            // rather than throwing.
            _commands[command] = type;
        }

        /// <summary>
        /// Удалить команду для регистрации её для создаваемых TreeViewModel
        /// </summary>
        /// <param name="command">Команда</param>
        public void UnregisterCommand(Action command)
        {
            // Removing an action that was never registered is a silent no-op.
            if (_commands.ContainsKey(command))
                _commands.Remove(command);
        }

        /// <summary>
        /// Отчистить список команд
        /// </summary>
        public void ClearCommands()
        {
            // Replaces the dictionary with a new empty instance instead of clearing the old one in
            // place.
            _commands = new Dictionary<Action, Type>();
        }

        /// <summary>
        /// Является ли доступным добавить параметр на график
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private bool CanAddParameterToChart(Device device)
        {
            // Checks run cheapest and most absolute first; any failing condition disables the
            // chart item. HART-connected devices never offer charting.
            if (device.DeviceCommunication is DeviceHartCommunication)
                return false;

            // A null service disables charting here, and makes AddParameterToChart return before
            // it touches the service.
            if (_graphicsUtilityCommunicationService == null)
                return false;

            // Enabled and started are separate states: enabled decides at build time whether the
            // item is added at all, started is required for it to be clickable.
            if (!_graphicsUtilityCommunicationService.IsEnabled())
                return false;

            if (!_graphicsUtilityCommunicationService.IsStarted())
                return false;

            // Charting requires the read/write view model's parent to be the main window view
            // model; any other parent disables it.
            if (!(_readWriteTreeNodesViewModel.ParentViewModel is MainWindowViewModel mainVm))
                return false;

            // While the main window has a Watch in progress, adding to the chart is disabled.
            if (mainVm.Watch != null)
                return false;

            // The device must currently be online; this is re-evaluated each time the command
            // queries its can-execute state.
            if (!device.IsDeviceOnline)
                return false;

            return true;
        }

        /// <summary>
        /// Добавить параметр на график
        /// </summary>
        /// <param name="device"> Модель устройства, в которой содержится добавляемый параметр</param>
        /// <param name="parameter"> Добавляемый параметр</param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task AddParameterToChart(Device device, Parameter parameter)
        {
            // The predicate is re-checked at execution time because device and service state may
            // have changed since the menu was shown.
            if (!CanAddParameterToChart(device))
                return;

            // One model carries both the device and the parameter, so the receiving side knows
            // which device the parameter belongs to.
            AddParameterModel model = new AddParameterModel(device, parameter);

            // With a live connection the parameter is sent over it; otherwise, if the service is
            // only started, a chart is opened with this parameter. If neither holds, nothing
            // happens.
            if (_graphicsUtilityCommunicationService.IsConnected())
            {
                await _graphicsUtilityCommunicationService.SendMessage(model);
            }
            else if (_graphicsUtilityCommunicationService.IsStarted())
            {
                _graphicsUtilityCommunicationService.OpenChart(model);
            }
        }

        /// <summary>
        /// Рекурсивный метод создания типизированного дерева
        /// </summary>
        /// <param name="catalog">Каталог параметров</param>
        /// <param name="factory">Фабрика типизации значений</param>
        /// <param name="device">Устройство, для которого создается дерево</param>
        /// <returns></returns>
        private ParameterCatalogueViewModel RecursiveCatalogCreation(ParameterCatalogue catalog, ITypableValueFactory factory, Device device)
        {
            // Sub-catalogues are built first (depth-first), so in each folder the sub-folder nodes
            // come before the parameter nodes. Example: a folder with sub-folder A and parameters
            // p1, p2 yields children [A, p1, p2].
            var children = new ObservableCollection<ITreeNode>();
            foreach (var subCatalog in catalog.SubCatalogues)
            {
                children.Add(RecursiveCatalogCreation(subCatalog, factory, device));
            }

            ParameterCatalogueViewModel catalogViewModel;

            // Every parameter gets the same menu layout: optional add-to-chart, add-to-watch,
            // separator, read, write, separator, copy, paste, separator, expand all, collapse all.
            foreach (var parameter in catalog.Parameters)
            {
                // Each parameter view model shares the factory chosen in ConstructTree.
                ParameterViewModel parameterViewModel = new ParameterViewModel(parameter, factory);
                children.Add(parameterViewModel);

                // IsEnabled is read once per parameter while the tree is being built, so if
                // charting is enabled later, only trees built after that show the item; the item's
                // availability afterwards is governed by CanAddParameterToChart.
                bool allowAddingToChart = _graphicsUtilityCommunicationService.IsEnabled();

                if (allowAddingToChart)
                {
                    // The label resource is also passed as the tooltip. The execute delegate
                    // awaits AddParameterToChart, which repeats the can-execute check before
                    // sending.
                    parameterViewModel.ContextCommand.Add(new TreeContextCommand(Resources.AddToChart,
                        Resources.AddToChart,
                        new DelegateCommand(async () =>
                        {
                            // The closure captures this loop's device and parameter, so each menu
                            // item acts on its own parameter.
                            await AddParameterToChart(device, parameter);
                        },
                            () => CanAddParameterToChart(device)),
                        new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.AddToChart, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource));


                }
                // Добавить параметр в WATCH-список
                parameterViewModel.ContextCommand.Add(new TreeContextCommand
                    (
                        Resources.AddParameterToWatchTxt,
                        string.Empty,
                        new DelegateCommand(
                            () =>
                            {
                                // Enabled only when the device is online, the parameter has
                                // communication parameters, no chart session is connected and the
                                // device is not using offline communication.
                                _addParameterAction.Invoke(parameter, device);
                            },
                            () => device.IsDeviceOnline && parameter.CommunicationParameters != null && !_graphicsUtilityCommunicationService.IsConnected() && !(device.DeviceCommunication is DeviceOfflineCommunication) 
                            ),
                        new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.AddToMonitoring, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource
                    )
                );

                // Функционал копирования/вставки для параметра
                parameterViewModel.ContextCommand.Add(new SeparatorTreeContext("AddParameterSeparator"));

                // Read is offered for parameters that have communication parameters and Read or
                // ReadWrite access on an online device; F5 is the same gesture the catalogue-level
                // read uses.
                parameterViewModel.ContextCommand.Add(
                    new TreeContextCommand(Resources.ReadDataTxt, 
                                            Resources.ReadDataTooltip,
                                            new DelegateCommand(
                                                () =>
                                                {
                                                    // Only the parameter is passed; the read/write view
                                                    // model decides how to reach the device.
                                                    _readParameterAction.Invoke(parameter);
                                                }, 
                                                () => device.IsDeviceOnline 
                                                    && parameter.CommunicationParameters != null
                                                    && (parameter.AccessRights == AccessRights.Read || parameter.AccessRights == AccessRights.ReadWrite)),

                                            new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.Download, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                            new KeyGesture(Key.F5)
                                        ));

                // Write requires, besides an online device and communication parameters, a value
                // that has been changed and has no error, and an access right that is neither Read
                // nor Constructive. Example: a ReadWrite parameter left unchanged stays disabled
                // until edited.
                parameterViewModel.ContextCommand.Add(
                    new TreeContextCommand(Resources.WriteDataTxt,
                                            Resources.WriteDataTooltip,
                                            new DelegateCommand(
                                                () =>
                                                {
                                                    _writeParameterAction.Invoke(parameter);
                                                }, 
                                                () => device.IsDeviceOnline 
                                                    && parameter.CommunicationParameters != null
                                                    && !parameter.IsValueError    //Запись значения доступна, если оно не сожержит ошибки
                                                    && parameter.IsChanged        //Запись значения доступна, если был внесён изменения в значение
                                                    && (parameter.AccessRights != AccessRights.Read && 
                                                        !(parameter.AccessRights == AccessRights.Constructive))),

                                            new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.Upload, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                            new KeyGesture(Key.F6)
                                        ));

                // Separator names repeat per node, so the same name appears in every menu built
                // here.
                parameterViewModel.ContextCommand.Add(new SeparatorTreeContext("ReadWriteSeparator"));

                // Copy availability is delegated entirely to the parameter itself; the device is
                // passed so the clipboard knows where the value came from.
                parameterViewModel.ContextCommand.Add(
                    new TreeContextCommand(Resources.CopyValuesTxt, 
                                            Resources.CopyValuesToolTip,
                                            new DelegateCommand(()=> 
                                            {
                                                _copyParameterAction.Invoke(parameter, device);
                                            },
                                            () =>
                                            {
                                                return parameter.IsCopyAvailable();
                                            }),
                                        new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.Copy, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                        new KeyGesture(Key.C, ModifierKeys.Control)));

                // Paste on a parameter accepts only a single parameter from the clipboard, never a
                // catalogue.
                parameterViewModel.ContextCommand.Add(
                    new TreeContextCommand(Resources.PasteValuesTxt,
                                            Resources.PasteValuesToolTip,
                                            new DelegateCommand(
                                                () =>
                                                {
                                                    _pasteParameterAction.Invoke(parameter, device);
                                                },
                                                () =>
                                                {
                                                    // The as-cast yields null when the clipboard head is
                                                    // a catalogue or the clipboard is empty, which
                                                    // disables paste.
                                                    var parameterInClipboard = _clipboardViewModel.Clipboard.Head as Parameter;

                                                    // The target parameter decides whether the clipboard
                                                    // parameter's value fits it.
                                                    return parameterInClipboard != null && parameter.IsPasteAvailable(parameterInClipboard);
                                                }),
                                            new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.Paste, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                            new KeyGesture(Key.V, ModifierKeys.Control)));


                // Сворачивание / Раскрытие
                parameterViewModel.ContextCommand.Add(new SeparatorTreeContext("ExpandCollapseSeparator"));

                // Expand and collapse are always enabled (fixed true can-execute) and operate on
                // the whole tree regardless of which node was clicked.
                parameterViewModel.ContextCommand.Add(
                     new TreeContextCommand(Resources.ExpandAllNodes,
                                            Resources.ExpandAllNodes,
                                            new DelegateCommand(() =>
                                            {
                                                _expandAllNodesAction.Invoke();
                                            }, true),
                                            new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.OpenTree, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                            new KeyGesture(Key.E, ModifierKeys.Control)));

                // Ctrl+Q collapses everything; the catalogue menu binds the same gesture.
                parameterViewModel.ContextCommand.Add(
                     new TreeContextCommand(Resources.CollapseAllNodes,
                                            Resources.CollapseAllNodes,
                                            new DelegateCommand(() =>
                                            {
                                                _collapseAllNodesAction.Invoke();
                                            }, true),
                                            new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.CloseTree, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                            new KeyGesture(Key.Q, ModifierKeys.Control)));

            }

            // The catalogue view model is created only after all its children exist, so its
            // Children collection is complete before any menu predicate reads it.
            catalogViewModel = new ParameterCatalogueViewModel(catalog, factory, children);
            // The order of these calls fixes the catalogue menu order: add-to-watch, separator,
            // read, write, separator, copy, paste, separator, expand, collapse, separator.
            AddChildrenParametersToWatch(catalogViewModel, device);
            AddCatalogToReadWriteModel(catalogViewModel, catalog, device);
            AddCatalogToClipboard(catalogViewModel, catalog, device);
            AddCatalogToExpandCollapseModel(catalogViewModel, catalog);
            return catalogViewModel;
        }

        /// <summary>
        /// Добавить каталог параметров в модель функционала для работы с буфером обмена.
        /// </summary>
        private void AddCatalogToClipboard(ParameterCatalogueViewModel result, ParameterCatalogue catalog, Device device)
        {
            // Copy on a catalogue is enabled whenever its view model has any child at all,
            // sub-folder or parameter.
            result.ContextCommand.Add(new TreeContextCommand(Resources.CopyValuesTxt,
                                                              Resources.CopyValuesToolTip,
                                                              new DelegateCommand(() =>
                                                              {
                                                                  _copyParametersAction.Invoke(catalog, device);
                                                              },
                                                                () =>
                                                                {
                                                                    return result.Children.Any();
                                                                }),
                                                            new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.Copy, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                                            new KeyGesture(Key.C, ModifierKeys.Control)));

            // Catalogue paste accepts either a single parameter or a whole catalogue from the
            // clipboard; the rules are in IsAvailableToPasteToCatalog.
            result.ContextCommand.Add(new TreeContextCommand(Resources.PasteValuesTxt,
                                                                Resources.PasteValuesToolTip,
                                                                new DelegateCommand(() =>
                                                                {
                                                                    _pasteParametersAction.Invoke(catalog, device);
                                                                },
                                                                () =>
                                                                {
                                                                    return IsAvailableToPasteToCatalog(catalog);
                                                                }),
                                                                new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.Paste, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                                            new KeyGesture(Key.V, ModifierKeys.Control)));

            // The trailing separator splits the clipboard items from the expand/collapse group
            // that follows.
            result.ContextCommand.Add(new SeparatorTreeContext("ClipboardSeparator"));
        }

        /// <summary>
        /// Добавить каталог параметров в модель функционала для работы групповой записи\считывания.
        /// </summary>
        private void AddCatalogToReadWriteModel(ParameterCatalogueViewModel result, ParameterCatalogue catalog, Device device)
        {
            // Catalogue read is available when the device is online and at least one parameter in
            // this folder or any descendant is readable.
            result.ContextCommand.Add(new TreeContextCommand(Resources.ReadDataTxt,
                                                             Resources.ReadDataTooltip,
                                                             new DelegateCommand(() =>
                                                             {
                                                                 // The whole model catalogue is handed over; picking
                                                                 // which parameters to read is left to the read/write
                                                                 // view model.
                                                                 _readCatalogAction.Invoke(catalog);
                                                             },
                                                                () =>
                                                                {
                                                                    return device.IsDeviceOnline && IsCatalogReadable(catalog);
                                                                }),
                                                            new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.Download, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                                            new KeyGesture(Key.F5)));

            // Catalogue write uses the same per-parameter rule as the single-parameter write,
            // searched through the whole subtree.
            result.ContextCommand.Add(new TreeContextCommand(Resources.WriteDataTxt,
                                                             Resources.WriteDataTooltip,
                                                             new DelegateCommand(() =>
                                                             {
                                                                 _writeCatalogAction.Invoke(catalog);
                                                             },
                                                                () =>
                                                                {
                                                                    return device.IsDeviceOnline && IsCatalogWritable(catalog);
                                                                }),
                                                            new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.Upload, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                                            new KeyGesture(Key.F6)));

            // Closes the read/write group and separates it from the clipboard items added next.
            result.ContextCommand.Add(new SeparatorTreeContext("ReadWriteSeparator"));
        }

        /// <summary>
        /// The catalogue argument is not read; these items behave identically on every node.
        /// </summary>
        private void AddCatalogToExpandCollapseModel(ParameterCatalogueViewModel result, ParameterCatalogue catalog)
        {
            result.ContextCommand.Add(new TreeContextCommand(Resources.ExpandAllNodes,
                                    Resources.ExpandAllNodes,
                                    new DelegateCommand(() =>
                                    {
                                        _expandAllNodesAction.Invoke();
                                    }, true),
                                    new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.OpenTree, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                    new KeyGesture(Key.E, ModifierKeys.Control)));

            result.ContextCommand.Add(new TreeContextCommand(Resources.CollapseAllNodes,
                                                    Resources.CollapseAllNodes,
                                                    new DelegateCommand(() =>
                                                    {
                                                        _collapseAllNodesAction.Invoke();
                                                    }, true),
                                                    new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.CloseTree, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource,
                                                    new KeyGesture(Key.Q, ModifierKeys.Control)));

            result.ContextCommand.Add(new SeparatorTreeContext("ExpandCollapseSeparator"));
        }

        /// <summary>
        /// Проверяет, возможно ли считать данные каталога или любого из его потомков.
        /// </summary>
        private static bool IsCatalogReadable(ParameterCatalogue catalog)
        {
            // A parameter counts as readable when it has communication parameters and Read or
            // ReadWrite access; the first match in this folder ends the search.
            if (catalog.Parameters.Any(parameter => parameter.CommunicationParameters != null 
                                                && (parameter.AccessRights == AccessRights.Read || parameter.AccessRights == AccessRights.ReadWrite)))
            {
                return true;
            }
            // Aggregate still visits every sub-catalogue, but once the accumulator is true the ||
            // skips the recursive call. Example: sub-folders [A, B, C] with A readable evaluate A
            // fully and skip B and C.
            return catalog.SubCatalogues.Aggregate(false, (current, subCatalog) => current || IsCatalogReadable(subCatalog));
        }

        /// <summary>
        /// Проверяет, возможно ли записать данные каталога или любого из его потомков.
        /// </summary>
        private static bool IsCatalogWritable(ParameterCatalogue catalog)
        {
            // Mirrors the single-parameter write predicate, without the online check, which the
            // caller adds.
            if (catalog.Parameters.Any(parameter => parameter.CommunicationParameters != null
                                                    && !parameter.IsValueError
                                                    && parameter.IsChanged
                                                    && (parameter.AccessRights != AccessRights.Read
                                                        && !(parameter.AccessRights == AccessRights.Constructive))))
            {
                return true;
            }
            // Same walk as the read check. A changed, error-free parameter that is neither read-only
            // nor constructive anywhere below this folder enables the folder-level write.
            return catalog.SubCatalogues.Aggregate(false, (current, subCatalog) => current || IsCatalogWritable(subCatalog));
        }

        /// <summary>
        /// Проверка, можно ли вставить данные из буфера обмена в каталог
        /// </summary>
        private bool IsAvailableToPasteToCatalog(ParameterCatalogue catalog)
        {
            // The catalogue must contain something to paste into, and the clipboard must be
            // non-empty.
            bool visible = catalog.Parameters.Any() || catalog.SubCatalogues.Any();
            bool isNotEmpty = _clipboardViewModel.Clipboard.Length > 0;
            // Starts as true, so a clipboard head that is neither a parameter nor a catalogue
            // leaves availability decided by the first two flags alone.
            bool isAvailable = true;


            if (_clipboardViewModel.Clipboard.Length > 0)
            {
                //Проверяем, можно ли вставить значения параметра в клик-напрвивлении
                if (_clipboardViewModel.Clipboard.Head is Parameter)
                {
                    // Finds the clipboard parameter's position within its own parent by counting
                    // the parameters before the one with the same Id. Example: it is the third
                    // parameter there, so temp is 2. The ?. operators make temp an int?.
                    var temp = _clipboardViewModel.Clipboard.Head?.GetParent().Parameters.TakeWhile(parameter => !parameter.Id.Equals(_clipboardViewModel.Clipboard.Head?.GetId())).Count();
                    // The target folder must have a parameter at that same index. A null temp
                    // makes this comparison false, so the else branch runs; the cast below
                    // therefore only ever sees a value.
                    if (catalog.Parameters.Count > temp)
                    {
                        // Only the parameter at the same position is tested, so a single copied
                        // value is pasted into the counterpart slot of the clicked folder.
                        isAvailable = catalog.Parameters[(int)temp].IsPasteAvailable(_clipboardViewModel.Clipboard.Head as Parameter);
                    }
                    else
                    {
                        isAvailable = false;
                    }
                }
                // Проверяем, можно ли вставить каталог, и что можно вставить в каждый из его подкаталогов
                else if (_clipboardViewModel.Clipboard.Head is ParameterCatalogue)
                {
                    //Проверка каталогов на совпадение размерности
                    var dimCurrent = ParameterCatalogHelper.GetCatalogDepth(catalog, 0);
                    // Both depths come from the same helper starting at level 0; a mismatch
                    // rejects the paste at once, before any element-wise check.
                    var dimClipboard = ParameterCatalogHelper.GetCatalogDepth(_clipboardViewModel.Clipboard.Head as ParameterCatalogue, 0);

                    if (dimCurrent != dimClipboard)   //если не совпадает, то возвращаем false
                    {
                        return false;
                    }

                    // With equal depths the two trees are compared element by element; the current
                    // catalogue is the target, the clipboard one the source.
                    isAvailable &= AreCatalogsComparable(catalog, _clipboardViewModel.Clipboard.Head as ParameterCatalogue);
                }
            }

            return visible && isNotEmpty && isAvailable;
        }

        /// <summary>
        /// Проверяет, возможна ли вовзможна вставка данных двух каталогов между собой 
        /// </summary>
        /// <param name="catalog1"></param>
        /// <param name="catalog2"></param>
        /// <returns></returns>
        private static bool AreCatalogsComparable(ParameterCatalogue catalog1, ParameterCatalogue catalog2)
        {
            // Compares by position only, pairing the i-th sub-catalogue and i-th parameter of both
            // sides; entries beyond the shorter list are ignored.
            bool areEqual = true;

            //Выбираем, какой из размеров каталогов меньше (параметров и подкаталогов), чтобы не было необходимости перебирать пустые
            int minCatalogSize = (catalog1.SubCatalogues.Count >= catalog2.SubCatalogues.Count) ? catalog2.SubCatalogues.Count : catalog1.SubCatalogues.Count;
            // Example: target with 3 parameters and source with 5 checks indices 0, 1 and 2 only.
            int minParameterSize = (catalog1.Parameters.Count >= catalog2.Parameters.Count) ? catalog2.Parameters.Count : catalog1.Parameters.Count;


            // &= does not short-circuit, so every paired sub-catalogue is checked even after a
            // mismatch has been found.
            for (int i = 0; i < minCatalogSize; i++)
            {
                areEqual &= AreCatalogsComparable(catalog1.SubCatalogues[i], catalog2.SubCatalogues[i]);
            }

            // Source parameters that cannot be copied are skipped and do not affect the result.
            for (int i = 0; i < minParameterSize; i++)
            {
                //Доступность на чтение параметра таргета можно считать условием возможности вставки
                if (catalog2.Parameters[i].IsCopyAvailable())
                {
                    // Direction matters: catalog1 is the paste target and catalog2 the clipboard
                    // source, matching how IsAvailableToPasteToCatalog calls this method.
                    areEqual &= catalog1.Parameters[i].IsPasteAvailable(catalog2.Parameters[i]);
                }
            }

            // True when no paired copyable parameter is rejected, including when there is nothing
            // to pair at all.
            return areEqual;
        }

        /// <summary>
        /// Добавить дочерние параметры родительского каталога в список параметров для отображения.
        /// </summary>
        private void AddChildrenParametersToWatch(ParameterCatalogueViewModel result, Device device)
        {
            // Adds every collected parameter of this folder and its descendants to the watch list
            // with one click.
            result.ContextCommand.Add(new TreeContextCommand
                (
                    Resources.AddParametersFromCatalogToWatchTxt,
                    string.Empty,
                    new DelegateCommand(
                        () =>
                        {
                            // Collection happens at click time, so it reflects which parameter
                            // nodes are visible at that moment.
                            var parameters = GetChildrenParameters(result, new List<Parameter>());
                            foreach (var parameter in parameters)
                            {
                                // Each parameter is added through the same action as the
                                // per-parameter item, one call at a time, always with this
                                // catalogue's device.
                                _addParameterAction.Invoke(parameter, device);
                            }
                        },
                        () => device.IsDeviceOnline 
                        && result.Children.Any()
                        && !(device.DeviceCommunication is DeviceOfflineCommunication)
                        && !_graphicsUtilityCommunicationService.IsConnected()),
                    new BitmapToImageSourceConverter().Convert(UIThemes.Icons16Pixel.AddToMonitoring, typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture) as ImageSource
                )
            );
            
            // Separates the watch item from the read/write group added next.
            result.ContextCommand.Add(new SeparatorTreeContext("AddParameterSeparator"));
        }

        /// <summary>
        /// Fills and returns the list passed in, so the caller's list instance is the one returned;
        /// callers start with an empty list.
        /// </summary>
        internal static List<Parameter> GetChildrenParameters(ParameterCatalogueViewModel catalog, List<Parameter> localParameters)
        {
            // Takes this folder's parameters first, keeping only visible ones that have
            // communication parameters, in child order.
            localParameters.AddRange(catalog.Children
                .OfType<ParameterViewModel>()
                .Where(paramVm => paramVm.IsVisible)
                .Select(paramVm => paramVm.Parameter)
                .Where(parameter => parameter.CommunicationParameters != null));

            // Then descends into every sub-folder view model depth-first; sub-folders are not
            // filtered by visibility here, only their parameters are.
            foreach (var subCatalog in catalog.Children.OfType<ParameterCatalogueViewModel>())
            {
                GetChildrenParameters(subCatalog, localParameters);
            }

            // Resulting order: this level's parameters, then each sub-folder's parameters in turn.
            // Example: folder with p1 and sub-folder A holding p2 gives [p1, p2].
            return localParameters;
        }
    }
}
