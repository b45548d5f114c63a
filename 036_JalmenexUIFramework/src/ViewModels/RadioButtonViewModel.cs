namespace Jalmenex.UI.Framework.ViewModels
{
    /// <summary>
    /// Text, availability and check state of one radio button.
    /// </summary>
    public class RadioButtonViewModel : ViewModelBase
    {
        private bool _isChecked;
        /// <summary>
        /// Starts false, so a button stays disabled until IsEnabled is set.
        /// </summary>
        private bool _isEnabled;
        private string _text;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Change is raised even when the value is unchanged.
                _isChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged(() => Text);
            }
        }
    }
}
