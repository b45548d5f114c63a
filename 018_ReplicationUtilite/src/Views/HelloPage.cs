/*
 * Shows the project description in a read-only, borderless rich text box that fills the page. The
 * text comes from the stream returned by HelloViewModel.GetDescription, which is disposed once
 * RichTextBoxFileLoader has loaded it.
 */
using System.Windows.Forms;
using ReplicationUtilite.ViewModels;

namespace ReplicationUtilite.Views
{
    /// <summary>
    /// Приветствие с описанием проекта.
    /// </summary>
    public sealed class HelloPage : WizardPage
    {
        public HelloPage(HelloViewModel viewModel) : base(viewModel)
        {
            var description = new RichTextBox {Dock = DockStyle.Fill, ReadOnly = true, BorderStyle = BorderStyle.None};
            Controls.Add(description);
            using (var stream = viewModel.GetDescription())
                RichTextBoxFileLoader.Instance.Load(stream, description);
        }
    }
}
