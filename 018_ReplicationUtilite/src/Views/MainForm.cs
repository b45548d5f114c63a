/*
 * Hosts the wizard: a title strip, the current page and a bottom bar with progress, Next and
 * Close, all drawn from MainViewModel. Every PropertyChanged of the model, from any thread, is
 * marshalled onto the form's thread and ends in Update. Update swaps the hosted page and title and
 * refreshes progress and Next. On Load the form draws once before calling Start, and closing the
 * form calls the model's Close.
 */
using System.Windows.Forms;
using ReplicationUtilite.ViewModels;

namespace ReplicationUtilite.Views
{
    /// <summary>
    /// Главное окно мастера тиражирования.
    /// </summary>
    public sealed class MainForm : Form
    {
        private readonly MainViewModel _viewModel;
        private readonly Label _title = new Label {Dock = DockStyle.Top, Height = 40, Padding = new Padding(8)};
        private readonly Panel _pageHost = new Panel {Dock = DockStyle.Fill};
        private readonly ProgressBar _progress = new ProgressBar {Dock = DockStyle.Fill};
        private readonly Button _next = new Button {Text = "Next >", Dock = DockStyle.Right};

        public MainForm(MainViewModel viewModel)
        {
            _viewModel = viewModel;
            Text = "Replication";
            Width = 640;
            Height = 480;
            StartPosition = FormStartPosition.CenterScreen;
            _title.Font = viewModel.Font;
            var close = new Button {Text = "Close", Dock = DockStyle.Right};
            close.Click += (sender, args) => Close();
            _next.Click += (sender, args) => _viewModel.Next();
            var bottom = new Panel {Dock = DockStyle.Bottom, Height = 32, Padding = new Padding(4)};
            bottom.Controls.Add(_progress);
            bottom.Controls.Add(_next);
            bottom.Controls.Add(close);
            // WinForms docks the last-added control first, so the title and bottom bar claim their
            // edges and the page host fills the rest. Inside the bottom bar, Close sits rightmost,
            // Next is to its left and the progress bar fills the remainder.
            Controls.Add(_pageHost);
            Controls.Add(bottom);
            Controls.Add(_title);
            _viewModel.PropertyChanged += (sender, args) =>
            {
                if (InvokeRequired)
                    BeginInvoke((MethodInvoker) Update);
                else
                    Update();
            };
            Load += (sender, args) =>
            {
                Update();
                _viewModel.Start();
            };
            FormClosing += (sender, args) => _viewModel.Close();
        }

        /// <summary>
        /// Hides Control.Update with its own redraw. The disposed check covers a BeginInvoke queued
        /// just before the form closed.
        /// </summary>
        private new void Update()
        {
            if (IsDisposed)
                return;
            // The page is replaced only when the model reports a different one, so an ordinary
            // property change does not rebuild the hosted controls.
            if (_pageHost.Controls.Count == 0 || _pageHost.Controls[0] != _viewModel.CurrentPage)
            {
                _pageHost.Controls.Clear();
                _pageHost.Controls.Add(_viewModel.CurrentPage);
                _title.Text = _viewModel.CurrentPage.ViewModel.Title;
            }

            _progress.Maximum = _viewModel.ProgressMaxValue;
            // ProgressBar rejects a Value above Maximum, so it is clamped: for example, Max 5 and
            // current 7 shows 5.
            _progress.Value = System.Math.Min(_viewModel.ProgressCurrentValue, _viewModel.ProgressMaxValue);
            // Next is also disabled on a page with no NextPage, which is the last page of the
            // chain.
            _next.Enabled = _viewModel.NextButtonEnabled && _viewModel.CurrentPage.NextPage != null;
        }
    }
}
