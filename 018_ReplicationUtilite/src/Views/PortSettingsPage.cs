/*
 * Edits the connection settings of a PortSettingsViewModel and shows the device's state and
 * errors. Each input control writes its value straight back to the model as it changes. The
 * model's changes come back through OnViewModelChanged, which only rewrites the four status
 * labels. The layout is a two-column table filled by AddRow with caption and control pairs.
 */
using System.Linq;
using System.Windows.Forms;
using ReplicationUtilite.ViewModels;

namespace ReplicationUtilite.Views
{
    /// <summary>
    /// Настройки связи и состояние опрашиваемого прибора.
    /// </summary>
    public sealed class PortSettingsPage : WizardPage
    {
        private readonly PortSettingsViewModel _viewModel;
        private static readonly System.Drawing.Size StateSize = new System.Drawing.Size(420, 0);
        private readonly Label _deviceState = new Label {AutoSize = true, MaximumSize = StateSize};
        private readonly Label _portDescription = new Label {AutoSize = true, MaximumSize = StateSize};
        private readonly Label _connectingError = new Label {AutoSize = true, MaximumSize = StateSize, ForeColor = System.Drawing.Color.DarkRed};
        private readonly Label _errorMessage = new Label {AutoSize = true, MaximumSize = StateSize, ForeColor = System.Drawing.Color.DarkRed};

        public PortSettingsPage(PortSettingsViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
            // The combo keeps its default editable style, so any port name can be typed as well as
            // picked from the list. Its text is set before TextChanged is hooked, so the initial
            // value is not written back.
            var port = new ComboBox {Width = 240, Text = viewModel.PortName};
            port.Items.AddRange(viewModel.Ports.Select(p => (object) p.Name).ToArray());
            port.TextChanged += (sender, args) => _viewModel.PortName = port.Text;
            // DropDownList allows only the listed connection types, which keeps the cast in the
            // handler to ConnectionType valid.
            var connectionType = new ComboBox {Width = 240, DropDownStyle = ComboBoxStyle.DropDownList};
            connectionType.Items.AddRange(viewModel.ConnectionTypes.Cast<object>().ToArray());
            connectionType.SelectedItem = viewModel.ConnectionType;
            connectionType.SelectedIndexChanged += (sender, args) => _viewModel.ConnectionType = (ConnectionType) connectionType.SelectedItem;
            var ipAddress = new TextBox {Width = 240, Text = viewModel.IpAddress};
            ipAddress.TextChanged += (sender, args) => _viewModel.IpAddress = ipAddress.Text;
            // In the initializer, Minimum and Maximum are set before Value; a model Address
            // outside that range makes NumericUpDown throw ArgumentOutOfRangeException here.
            var address = new NumericUpDown {Minimum = 1, Maximum = 2047, Value = viewModel.Address};
            address.ValueChanged += (sender, args) => _viewModel.Address = (int) address.Value;
            // The password box starts empty; it is not filled from the model.
            var password = new TextBox {Width = 240, UseSystemPasswordChar = true};
            password.TextChanged += (sender, args) => _viewModel.Password = password.Text;

            var layout = new TableLayoutPanel {Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true};
            AddRow(layout, "Port", port);
            AddRow(layout, "Connection", connectionType);
            AddRow(layout, "IP address", ipAddress);
            AddRow(layout, "Device address", address);
            AddRow(layout, "Password", password);
            AddRow(layout, "Device", _deviceState);
            // Empty captions keep the status labels in the second column, under the device state.
            AddRow(layout, string.Empty, _portDescription);
            AddRow(layout, string.Empty, _connectingError);
            AddRow(layout, string.Empty, _errorMessage);
            Controls.Add(layout);
        }

        protected override void OnViewModelChanged(string propertyName)
        {
            _deviceState.Text = _viewModel.DeviceState;
            _portDescription.Text = _viewModel.PortDescription;
            _connectingError.Text = _viewModel.ConnectingError;
            // The error message is hidden when it equals the connecting error, so the same text is
            // not shown in both red labels.
            _errorMessage.Text = _viewModel.ErrorMessage != _viewModel.ConnectingError ? _viewModel.ErrorMessage : null;
        }

        private static void AddRow(TableLayoutPanel layout, string caption, Control control)
        {
            // Each call adds exactly two controls, caption first, so the two-column table fills
            // them as one row.
            layout.Controls.Add(new Label {Text = caption, AutoSize = true, Anchor = AnchorStyles.Left});
            layout.Controls.Add(control);
        }
    }
}
