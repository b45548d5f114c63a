/*
 * Defines the ribbon button that opens a modal password-setting dialog for the devices selected in
 * the main window. The constructor builds the inner menu button, starting disabled, and binds its
 * async command to the ShowPasswordSetterView handler with CanBeExecuted as its guard. The parent
 * view model passed in is stored so the inherited SelectedDevices can be read. On click, an
 * analytics event is sent first, and then the dialog receives the underlying devices of the
 * current selection.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.Native;
using FenleLix.Localization.Properties;
using Configurer.CommonObjects.ProjectClasses;

using FenleLix.AdditionalControls.PasswordSetter;
using System.Threading.Tasks;
using FenleLix.Classes;
using System.Linq;
using Configurer.CommonObjects.Services;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    /// <summary>
    /// ViewModel кнопки разблокировки (установки пароля).
    /// </summary>
    [POCOViewModel]
    public class SetPasswordButtonViewModel : BaseRibbonButtonViewModel
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="parentViewModel">Родительская ViewModel,
        /// необходимая для доступа к коллекции устройств.</param>
        public SetPasswordButtonViewModel(MainWindowViewModel parentViewModel)
        {
            // Stored before the inner button is built, so the command's guard and handler can
            // reach the device selection through it.
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                IsVisible = true,
                IsEnabled = false,
                Command = new AsyncCommand(ShowPasswordSetterView, CanBeExecuted),
                Title = Resources.PasswordSetTxt,
                Tooltip = string.Format("{0} \n{1}", Resources.PasswordSetTxt, Resources.PasswordSetTooltip),
                EnabledTooltip = string.Format("{0} \n{1}", Resources.PasswordSetTxt, Resources.PasswordSetTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.PasswordEdit,
                LargeImageBitmap = Icons32Pixel.PasswordEdit
            });
        }

        /// <summary>
        /// Создает новый экземпляр <see cref="SetPasswordButtonViewModel"/>.
        /// </summary>
        /// <param name="parentViewModel">Родительская ViewModel,
        /// необходимая для доступа к коллекции устройств.</param>
        /// <returns>Созданный экземпляр <see cref="SetPasswordButtonViewModel"/>.</returns>
        public static SetPasswordButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new SetPasswordButtonViewModel(parentViewModel));
        }

        /// <summary>
        /// Guard for the command: it is true only for a non-empty selection in which every device
        /// is unlocked and its communication layer provides IPasswordService. For example, with two
        /// devices selected where one is locked, it returns false.
        /// </summary>
        private bool CanBeExecuted()
        {
            return SelectedDevices != null &&
                 SelectedDevices.Any() &&
                 SelectedDevices.All(dev => !dev.IsLocked && dev.Device.DeviceCommunication.GetService<IPasswordService>() != null);
        }

        private async Task ShowPasswordSetterView()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Functions, Resources.PasswordSetTxt);
            var psView = new PasswordSetterView();
            // The dialog gets the Device objects behind the selected items as a new list, so a
            // later change in the selection does not alter what it works on.
            var psViewModel = new PasswordSetterViewModel(SelectedDevices.Select(dev => dev.Device).ToList(), psView);
            psView.DataContext = psViewModel;
            // ShowDialog is modal, so the command's task completes only after the user closes the
            // dialog.
            psView.ShowDialog();
        }
    }
}
