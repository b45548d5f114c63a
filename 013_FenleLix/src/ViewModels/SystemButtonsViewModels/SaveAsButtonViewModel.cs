/*
 * Builds the Save As entry of the main window's system menu. The constructor wraps the save
 * service's save-as call in an async command and sets the title, icons, tooltip and Ctrl+Shift+S
 * gesture on a MenuButtonViewModel. Create builds instances through DevExpress ViewModelSource,
 * and CanBeExecuted decides whether the command is enabled from the parent view model's current
 * project.
 */
using System;
using System.Linq;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.InfrastructureLayer.Adapters;
using UIThemes;

namespace FenleLix.ViewModels.SystemButtonsViewModels
{
    [POCOViewModel]
    public class SaveAsButtonViewModel : BaseSystemButtonViewModel
    {
        /// <summary>
        /// Protected; Create reaches it through ViewModelSource, which builds a generated subclass
        /// of this type.
        /// </summary>
        protected SaveAsButtonViewModel(MainWindowViewModel parentViewModel, ISaveProjectService saveProjectService)
        {
            ParentViewModel = parentViewModel ?? throw new ArgumentNullException(nameof(parentViewModel));
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(saveProjectService.SaveProjectAsAsync, CanBeExecuted),
                EnabledTooltip = string.Format("{0} ({1}) \n{2}",
                    FenleLix.Localization.Properties.Resources.SaveAsTxt,
                    "Ctrl+Shift+S",
                    FenleLix.Localization.Properties.Resources.SaveProjectTooltip),
                Title = FenleLix.Localization.Properties.Resources.SaveAsTxt,
                SmallImageBitmap = Icons16Pixel.SaveAs,
                LargeImageBitmap = Icons32Pixel.SaveAs,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+Shift+S"
            });
        }

        public static SaveAsButtonViewModel Create(MainWindowViewModel parentViewModel,
            ISaveProjectService saveProjectService) =>
            ViewModelSource.Create(() => new SaveAsButtonViewModel(parentViewModel, saveProjectService));

        private bool CanBeExecuted()
        {
            // With no model or project loaded there is nothing to save, and returning here keeps
            // the Devices access below from throwing.
            if (ParentViewModel.Model?.Project == null)
            {
                return false;
            }
            
            // Example: a project still named DefaultProjectName with no devices gives false, while
            // adding one device or renaming the project gives true.
            return ParentViewModel.Model.Project.Devices.Any()
                || ParentViewModel.Model.Project.ProjectName != FenleLix.Localization.Properties.Resources.DefaultProjectName;
        }
    }
}
