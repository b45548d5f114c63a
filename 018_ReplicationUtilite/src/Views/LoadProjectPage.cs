/*
 * Gives the user one button that calls the model's Write, and a label for the model's State. Both
 * are refreshed on every property change of the model. Until the first change the button stays
 * enabled and the label stays empty.
 */
using System.Windows.Forms;
using ReplicationUtilite.ViewModels;

namespace ReplicationUtilite.Views
{
    /// <summary>
    /// Запись проекта: the write button and its outcome.
    /// </summary>
    public sealed class LoadProjectPage : WizardPage
    {
        private readonly LoadProjectPageViewModel _viewModel;
        private readonly Button _write = new Button {Text = "Write the project", AutoSize = true};
        /// <summary>
        /// A height of 0 in MaximumSize leaves the height unlimited, so long state text wraps at
        /// 560 pixels and grows downward.
        /// </summary>
        private readonly Label _state = new Label {AutoSize = true, MaximumSize = new System.Drawing.Size(560, 0)};

        public LoadProjectPage(LoadProjectPageViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
            var layout = new FlowLayoutPanel {Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown};
            layout.Controls.Add(new Label {Text = "Connect the next device and write the project into it.", AutoSize = true});
            layout.Controls.Add(_write);
            layout.Controls.Add(_state);
            Controls.Add(layout);
            _write.Click += (sender, args) => _viewModel.Write();
        }

        protected override void OnViewModelChanged(string propertyName)
        {
            // The property name is ignored: every change refreshes both controls, and the button
            // stays disabled while IsWriting is true so a second write cannot be started.
            _write.Enabled = !_viewModel.IsWriting;
            _state.Text = _viewModel.State;
        }
    }
}
