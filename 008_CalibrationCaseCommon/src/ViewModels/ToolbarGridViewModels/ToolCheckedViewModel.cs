/*
 * A toggle-style toolbar item. Executing its command sets IsChecked, and the POCO change callback
 * raises CheckChanged only when the item becomes checked, not when it is unchecked. Unchecking the
 * other items in the same group is left to whoever handles CheckChanged.
 */
using System;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.ViewModels.ToolbarGridViewModels
{
    [POCOViewModel]
    public class ToolCheckedViewModel : ToolItemViewModel
    {
        public ToolCheckedViewModel()
        {
            // The third argument makes CanExecute be requeried through the command manager, and
            // subclasses change the condition by overriding CanCommand.
            Command = new DelegateCommand(CmdExec, CanCommand, true);
        }

        protected virtual bool CanCommand()
        {
            return IsEnabled;
        }

        private void CmdExec()
        {
            IsChecked = true;
        }

        public int MinWidth { get; set; }

        public virtual IDelegateCommand Command { get; }

        /// <summary>
        /// Состояние переключателя
        /// </summary>
        public virtual bool IsChecked { get; set; }

        protected virtual void OnIsCheckedChanged()
        {
            if (IsChecked)
            {
                OnCheckChanged();
            }
        }

        /// <summary>
        /// Назначает группу переключателя
        /// </summary>
        public int GroupIndex { get; set; }

        public event EventHandler CheckChanged;

        protected virtual void OnCheckChanged()
        {
            CheckChanged?.Invoke(this, new EventArgs());
        }
    }
}
