/*
 * Builds the Save entry of the system menu: an async command that calls the save service's
 * SaveProjectAsync, with a title, icons, a tooltip naming Ctrl+S and that same gesture.
 * CanBeExecuted ties whether the command is enabled to the parent view model's IsChanged flag.
 */
using System;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.InfrastructureLayer.Adapters;
using UIThemes;

namespace FenleLix.ViewModels.SystemButtonsViewModels
{
    [POCOViewModel]
    public class SaveButtonViewModel : BaseSystemButtonViewModel
    {
        protected SaveButtonViewModel(MainWindowViewModel parentViewModel, ISaveProjectService saveProjectService)
        {
            ParentViewModel = parentViewModel ?? throw new ArgumentNullException(nameof(parentViewModel));
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(saveProjectService.SaveProjectAsync, CanBeExecuted),
                EnabledTooltip = string.Format("{0} ({1}) \n{2}",
                    FenleLix.Localization.Properties.Resources.SaveTxt,
                    "Ctrl+S",
                    FenleLix.Localization.Properties.Resources.SaveProjectTooltip),
                Title = FenleLix.Localization.Properties.Resources.SaveTxt,
                SmallImageBitmap = Icons16Pixel.Save,
                LargeImageBitmap = Icons32Pixel.Save,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+S"
            });
        }

        public static SaveButtonViewModel Create(MainWindowViewModel parentViewModel,
            ISaveProjectService saveProjectService) =>
            ViewModelSource.Create(() => new SaveButtonViewModel(parentViewModel, saveProjectService));

        private bool CanBeExecuted()
        {
            // Unlike Save As, this requires unsaved changes, so a loaded project with IsChanged
            // false gives false. When no project is loaded, the && returns false before IsChanged
            // is read.
            return ParentViewModel.Model?.Project != null &&
                   ParentViewModel.IsChanged;
        }
    }
}
