/*
 * Restarts the application once the unsaved-changes check allows it. A declined check aborts the
 * restart. Otherwise the project path may be written to settings and the tracker updated, and then
 * a new process of the application assembly is started before the current one shuts down.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FenleLix.Classes;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.Properties;
using FenleLix.ViewModels;

namespace FenleLix.InfrastructureLayer.Details.Services
{
    public class RestartApplicationService : IRestartApplicationService
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly ProjectModificationTracker _projectModificationTracker;
        private readonly ICheckProjectForChangesService _checkProjectForChangesService;

        public RestartApplicationService(MainWindowViewModel mainWindowViewModel, ProjectModificationTracker projectModificationTracker, ICheckProjectForChangesService checkProjectForChangesService)
        {
            _mainWindowViewModel = mainWindowViewModel ?? throw new ArgumentNullException(nameof(mainWindowViewModel));
            _projectModificationTracker = projectModificationTracker ?? throw new ArgumentNullException(nameof(projectModificationTracker));
            _checkProjectForChangesService = checkProjectForChangesService ?? throw new ArgumentNullException(nameof(checkProjectForChangesService));
        }

        public async Task Restart()
        {
            if (!await _checkProjectForChangesService.CheckProjectForChangesAsync())
                return;

            // The path is stored only for a project holding at least one device. A null project
            // makes the ?. chain null, which is not equal to true.
            if (_mainWindowViewModel.Model.Project?.Devices.Any() == true)
            {
                Settings.Default.LastOpenProject = _mainWindowViewModel.Model.ProjectFilePath;
                Settings.Default.Save();
            }

            if (_mainWindowViewModel.Model.Project != null)
            {
                // Copies the project's LastChagnesTime into the tracker, as the save service does
                // after a successful write.
                _projectModificationTracker.LastProjectChangesTime = _mainWindowViewModel.Model.Project.LastChagnesTime;
            }

            // The new instance is started from the location of
            // System.Windows.Application.ResourceAssembly before Shutdown is called.
            Process.Start(System.Windows.Application.ResourceAssembly.Location);
            System.Windows.Application.Current.Shutdown();
        }
    }
}
