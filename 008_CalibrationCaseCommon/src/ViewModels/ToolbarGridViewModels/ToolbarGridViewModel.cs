/*
 * Builds the calibration toolbar from a configuration. Each device direction gets a text label,
 * preceded by a separator from the second group on, followed by one checkable item per parameter
 * configuration name, each with its own grid built by the factory. All checkable items share group
 * 10, so checking one unchecks the others and re-raises SelectChanged with the checked item as
 * sender. Items is a fresh filtered copy of BandItems on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalibrationCaseCommon.Builders;
using CalibrationCaseCommon.Extensions;
using CalibrationCaseCommon.Factories;
using Calibration.Configuration;
using Calibration.Configuration.Extensions;
using Calibration.Configuration.TreeNodes;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseCommon.ViewModels.ToolbarGridViewModels
{
    [POCOViewModel]
    public class ToolbarGridViewModel
    {
        #region Fields

        private readonly IGridBuilderFactory _fGridBuilder;

        #endregion

        #region Constructor
        
        public ToolbarGridViewModel(ConfigurationCase config, IGridBuilderFactory fGridBuilder)
        {
            // The factory must be assigned before Create runs, because Create builds the grids.
            _fGridBuilder = fGridBuilder;

            var items = Create(config);
            BandItems = new ObservableCollection<ToolItemViewModel>(items);
        }

        #endregion

        #region Properties

        public ObservableCollection<ToolItemViewModel> BandItems { get; }
        public ObservableCollection<ToolCalibrationCheckedViewModel> Items 
        {
            // A new collection is returned on each read, so adding to it does not change
            // BandItems, although the items themselves are shared.
            get { return new ObservableCollection<ToolCalibrationCheckedViewModel>(BandItems.OfType<ToolCalibrationCheckedViewModel>()); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Событие, происходящее при смене выбора калибруемой характеристики (типа калибровки)
        /// </summary>
        public event EventHandler SelectChanged;

        private void OnSelectChanged(object sender)
        {
            // Only items in the sender's group other than the sender are unchecked; setting
            // IsChecked to false raises no CheckChanged, so this does not recurse.
            Items.Where(e => !ReferenceEquals(e, sender)
                             && e.GroupIndex == (sender as ToolCheckedViewModel)?.GroupIndex)
                 .ForEach(e => e.IsChecked = false);

            SelectChanged?.Invoke(sender, new EventArgs());
        }
        #endregion


        public List<ToolItemViewModel> Create(ConfigurationCase config)
        {
            var toolBar = new List<ToolItemViewModel>();

            var isSplit = false;

            // Devices are grouped by direction, and the groups follow the order in which each
            // direction first appears in config.Nodes.
            var gd = config.Nodes.OfType<CatalogDevice>().GroupBy(e => e.CalibrationDevice.Direction);

            foreach (var guids in gd)
            {
                // The separator goes only between direction groups, so two directions give: label,
                // items, separator, label, items.
                if (isSplit)
                {
                    var split = new ToolSplitViewModel() {Width = 30};
                    toolBar.Add(split);
                }

                var paramViewModel = ViewModelSource.Create(() => new ToolTextViewModel());
                // The resource key is built from the direction, so a direction D gives the key
                // Direction_D_Txt; a trailing space is appended to the text.
                paramViewModel.Title = $"{"Direction_" + guids.Key + "_Txt"}".GetResource() + " ";
                toolBar.Add(paramViewModel);

                isSplit = true;

                // This selects the parameters whose parent device has this direction and groups
                // them by configuration name, so equally named parameters on several devices share
                // one item; a parameter with no parent device is left out.
                var nodes = from node in config.Nodes.OfType<CatalogParameter>()
                            where node.GetParentNodeByType<CatalogDevice>(config.Nodes)?.CalibrationDevice.Direction == guids.Key
                            group node by node.CalibrationParameter.Configuration.Name;
                            
                foreach (var parCatalogs in nodes)
                {
                    var viewModel = ViewModelSource.Create(() => new ToolCalibrationCheckedViewModel());
                    viewModel.MinWidth = 39;
                    viewModel.ParentViewModel = this;
                    
                    // Заполняем информацию для идентификации
                    viewModel.Direction = guids.Key;
                    viewModel.CalibrationParameterName = parCatalogs.Key;
                    // Only the group's first parameter is consulted. The type falls back to the
                    // name, and the title prefers the configuration title, then the type's
                    // resource text, then an empty string.
                    viewModel.CalibrationParameterType = parCatalogs.First().CalibrationParameter.Configuration.Type ?? parCatalogs.Key;
                    var type = parCatalogs.First().CalibrationParameter.Configuration.Type != null ? (parCatalogs.First().CalibrationParameter.Configuration.Type).GetResource() : string.Empty;
                    viewModel.Title = !string.IsNullOrEmpty(parCatalogs.First().CalibrationParameter.Configuration.Title)
                                        ? parCatalogs.First().CalibrationParameter.Configuration.Title
                                        : type;
                    // The calibration case comes from the first device in the direction group, so
                    // every item of that direction gets the same value.
                    viewModel.CalibrationCase = guids.First().CalibrationDevice.CalibrationType;
                    viewModel.GroupIndex = 10;

                    // Every item reports through OnSelectChanged, which unchecks the rest of group
                    // 10.
                    viewModel.CheckChanged += (sender, args) => { OnSelectChanged(sender); };

                    var builder = _fGridBuilder.GetInstance(viewModel);
                    // The grid is built immediately, so every characteristic's grid exists before
                    // the toolbar is shown.
                    viewModel.CalibrationGrid = ConstructGrid(builder);

                    toolBar.Add(viewModel);
                }
            }

            return toolBar;
        }

        private GridViewModel.GridViewModel ConstructGrid(GridBuilder builder)
        {
            builder.Build();
            // The grid is read after Build and is null if the builder's grid is not a
            // GridViewModel.
            var grid = builder.Grid as GridViewModel.GridViewModel;

            return grid;
        }
    }
}
