using System.Windows.Input;

namespace CalibrationUtilityTool.CommonResources.Extensions
{
    public static class UiExtension
    {
        /// <summary>
        /// Asks every command's CanExecute again, so buttons follow a state changed off the UI.
        /// </summary>
        public static void RaiseInvalidateRequerySuggested()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
