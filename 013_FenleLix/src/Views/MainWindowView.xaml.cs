/*
 * The main ribbon window, which is exported to MEF and receives the container. Its constructor
 * creates the view model, starts that model's update routine and fills the model's imports from
 * the container. The model is set as the DataContext before the XAML loads, and Loaded later
 * activates the window and notifies the model. Device list selection changes are passed on to the
 * view model.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.POCO;
using FenleLix.ViewModels;
using FenleLix.Models;
using Jalmenex.Configuration;
using DevExpress.Xpf.Ribbon;
using FenleLix.ApplicationLayer.Analytics;

namespace FenleLix.Views
{
    /// <summary>
    /// Логика взаимодействия для MainWindowView.xaml
    /// </summary>
    [Export]
    public partial class MainWindowView : DXRibbonWindow
    {
        #region Constructors

        [ImportingConstructor]
        public MainWindowView(CompositionContainer container)
        {
            // ViewModelSource.Create builds a DevExpress POCO view model, which adds property
            // change notification to the class.
            var vm = ViewModelSource.Create(() => new MainWindowViewModel());
            vm.StartUpdateRoutine();
            
            AttributedModelServices.ComposeParts(
                container,
                vm);

            // The DataContext is set before InitializeComponent, so the bindings in the XAML
            // resolve against the view model as soon as they are created.
            DataContext = vm;

            InitializeComponent();

            this.Loaded += (sender, args) =>
            {
                Activate();
                vm.Loaded();
            };
        }

        #endregion

        /// <summary>
        /// The devices chosen in the list become the view model's selection.
        /// </summary>
        private void OnDeviceListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new collection is assigned on every change, so the setter runs each time. When no
            // device is selected, the collection is empty rather than null.
            if (DataContext is MainWindowViewModel vm)
                vm.SelectedDevices = new ObservableCollection<DeviceViewModel>(DeviceListBox.SelectedItems.Cast<DeviceViewModel>());
        }
    }
}
