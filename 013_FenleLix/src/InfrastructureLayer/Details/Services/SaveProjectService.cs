/*
 * Saves the main window's model to disk, either to its known path or to one picked in a save
 * dialog. Both paths send a button analytics event, have the model write the file and then copy
 * the project's last change time into the tracker. Exceptions from the write are shown in an error
 * box and do not propagate.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.ViewModels;
using FenleLix.Localization.Properties;

namespace FenleLix.InfrastructureLayer.Details.Services
{
    public class SaveProjectService : ISaveProjectService
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly ProjectModificationTracker _projectModificationTracker;

        public SaveProjectService(MainWindowViewModel mainWindowViewModel, ProjectModificationTracker projectModificationTracker)
        {
            _mainWindowViewModel = mainWindowViewModel ?? throw new ArgumentNullException(nameof(mainWindowViewModel));
            _projectModificationTracker = projectModificationTracker ?? throw new ArgumentNullException(nameof(projectModificationTracker));
        }

        public async Task SaveProjectAsync()
        {
            // A null, empty or whitespace path, such as the one NewProject leaves, sends the call
            // to SaveProjectAsAsync and its dialog.
            if (String.IsNullOrWhiteSpace(_mainWindowViewModel.Model.ProjectFilePath))
            {
                await SaveProjectAsAsync();
            }
            else
            {
                try
                {
                    // Analytics is inside the try here, so a failure in it also ends in the error
                    // box and skips the write.
                    await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Project, Resources.SaveTxt);
                    await _mainWindowViewModel.Model.SaveProjectAsync(_mainWindowViewModel.Model.ProjectFilePath);
                    // This line is only reached after a successful write, so the tracker is never
                    // updated for a failed save.
                    _projectModificationTracker.LastProjectChangesTime = _mainWindowViewModel.Model.Project.LastChagnesTime;
                }
                catch (Exception)
                {
                    _mainWindowViewModel.MessageBoxService.Show(Resources.ProjectSerializationError,
                        Resources.ProjectSerializationCaptionError,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

        }

        public async Task SaveProjectAsAsync()
        {
            // Analytics is sent before the dialog and outside the try. It therefore fires even
            // when the dialog is cancelled, and its exceptions reach the caller.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Project, Resources.SaveAsTxt);
            _mainWindowViewModel.SaveFileDialogService.Filter = Resources.ProjectFileExtensionFilter;
            if (_mainWindowViewModel.SaveFileDialogService.ShowDialog())
            {
                try
                {
                    // The target path is rebuilt from the chosen file's directory and name.
                    await _mainWindowViewModel.Model.SaveProjectAsync(Path.Combine(_mainWindowViewModel.SaveFileDialogService.File.DirectoryName,
                        _mainWindowViewModel.SaveFileDialogService.File.Name));
                    _projectModificationTracker.LastProjectChangesTime = _mainWindowViewModel.Model.Project.LastChagnesTime;

                    // Raised only after a successful write, when the model's ProjectFilePath
                    // already holds the new path.
                    _mainWindowViewModel.RaisePropertyChanged(vm => vm.WindowTitle);
                }
                catch (Exception)
                {
                    _mainWindowViewModel.MessageBoxService.Show(Resources.ProjectSerializationError,
                        Resources.ProjectSerializationCaptionError,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
    }
}
