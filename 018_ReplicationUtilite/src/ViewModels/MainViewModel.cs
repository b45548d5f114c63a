using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using ReplicationUtilite.Views;

namespace ReplicationUtilite.ViewModels
{
    /// <summary>
    /// Главное окно мастера: the current page, the progress bar and the "Next" button.
    /// </summary>
    public sealed class MainViewModel : INotifyPropertyChanged, IMainPresenter
    {
        private WizardPage _currentPage;
        private int _progressMaxValue = 100;
        private int _progressCurrentValue;
        private bool _nextButtonEnabled;

        public MainViewModel(HelloPage startPage, Font font)
        {
            _currentPage = startPage;
            Font = font;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Font Font { get; private set; }

        public WizardPage CurrentPage
        {
            get { return _currentPage; }
            private set { Set(ref _currentPage, value); }
        }

        public int ProgressMaxValue
        {
            get { return _progressMaxValue; }
            set { Set(ref _progressMaxValue, value); }
        }

        public int ProgressCurrentValue
        {
            get { return _progressCurrentValue; }
            set { Set(ref _progressCurrentValue, value); }
        }

        public bool NextButtonEnabled
        {
            get { return _nextButtonEnabled; }
            set { Set(ref _nextButtonEnabled, value); }
        }

        /// <summary>Shows the first page.</summary>
        public void Start()
        {
            _currentPage.ViewModel.Activate(this);
        }

        public void Next()
        {
            // On the last page there is no next page, so nothing changes; the form also keeps
            // "Next" disabled there.
            var next = _currentPage.NextPage;
            if (next == null)
                return;
            // The old page is deactivated before the new one is activated, so its work (such as
            // device polling) is cancelled before the next page starts its own.
            _currentPage.ViewModel.Deactivate();
            // The button and progress are reset before CurrentPage changes, so the form redraws
            // the new page with them cleared. Each page has to re-enable "Next" itself.
            NextButtonEnabled = false;
            ProgressCurrentValue = 0;
            CurrentPage = next;
            next.ViewModel.Activate(this);
        }

        public void Close()
        {
            _currentPage.ViewModel.Deactivate();
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Assigning an equal value raises no PropertyChanged.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
