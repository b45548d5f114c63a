/*
 * Shows the tree grid over a TreeViewModel. Besides its fixed first two columns it keeps one
 * column per name in AttributeNames. It rebuilds those extra columns each time the view model
 * raises that property.
 */
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpf.Grid;
using PluginsCommonAccessLibrary;
using TreeViewModule.DevExpressControls.ViewModels;

namespace TreeViewModule.DevExpressControls.Views
{
    /// <summary>
    /// The tree grid: name, value and one column per attribute of the shown parameters.
    /// </summary>
    public partial class ParameterTreeView : ITreeView
    {
        private readonly TreeViewModel _viewModel;

        public ParameterTreeView(TreeViewModel viewModel)
        {
            _viewModel = viewModel;
            // The context is set before InitializeComponent, so the XAML bindings find the model
            // as they load.
            DataContext = viewModel;
            InitializeComponent();
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public ITreeViewModel ViewModel => _viewModel;

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are left to the bindings.
            if (e.PropertyName != nameof(TreeViewModel.AttributeNames))
            {
                return;
            }
            // The first two columns stay; the list is copied before removal so the loop does not
            // enumerate a collection it is changing.
            foreach (var column in Tree.Columns.Skip(2).ToList())
            {
                Tree.Columns.Remove(column);
            }
            foreach (var name in _viewModel.AttributeNames)
            {
                // Every added column binds the same Attributes field; only the header differs, and
                // the template selector from the view's resources draws the cell.
                Tree.Columns.Add(new GridColumn
                {
                    FieldName = nameof(TreeNodeParameterViewModel.Attributes),
                    HeaderCaption = name,
                    CellTemplateSelector = (System.Windows.Controls.DataTemplateSelector)FindResource("ElementValueDataTemplateSelector")
                });
            }
        }
    }
}
