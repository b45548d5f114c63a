using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ReplicationUtilite.Views;

namespace ReplicationUtilite.ViewModels
{
    /// <summary>
    /// Модель страницы мастера: the page that follows it, and what the page does while shown.
    /// </summary>
    public abstract class PageViewModel : INotifyPropertyChanged
    {
        protected PageViewModel(WizardPage nextPage)
        {
            NextPage = nextPage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public WizardPage NextPage { get; private set; }

        public abstract string Title { get; }

        protected IMainPresenter MainPresenter { get; private set; }

        /// <summary>The page is shown in the main window.</summary>
        public virtual void Activate(IMainPresenter mainPresenter)
        {
            MainPresenter = mainPresenter;
        }

        /// <summary>The page is left or the wizard closes.</summary>
        public virtual void Deactivate()
        {
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
