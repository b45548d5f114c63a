/*
 * Holds the firmware file path chosen by the user. ShowFileDialogCommand opens a single-file
 * dialog and stores the selection in ProgramPath, and the setter raises change notification only
 * when the value actually changes.
 */
using System.Windows.Forms;
using System.Windows.Input;
using Jalmenex.UI.Framework.ViewModels;

namespace MxCommunicationHdd.ViewModels
{
    public class FindDeviceViewModel : ViewModelBase
    {
        private string _programPath;

        public string ProgramPath
        {
            get => _programPath;
            set
            {
                if (value == _programPath)
                {
                    return;
                }
                _programPath = value;
                OnPropertyChanged(() => ProgramPath);
            }
        }
        public ICommand ShowFileDialogCommand { get; }

        public FindDeviceViewModel() : base()
        {
            ShowFileDialogCommand = new CommandBase(ShowFileDialog, null);
        }

        private void ShowFileDialog()
        {
            var dialog = new OpenFileDialog() { Multiselect = false };
            var result = dialog.ShowDialog();

            // A cancelled dialog leaves the previous path in place.
            if (result == DialogResult.OK || result == DialogResult.Yes)
            {
                ProgramPath = dialog.FileName;
            }
        }

    }
}
