using System;
using System.Linq.Expressions;
using System.Windows.Threading;
using Jalmenex.UI.Framework.PropertyChangedExtension;

namespace Jalmenex.UI.Framework.ViewModels
{
    /// <summary>
    /// Base of the framework's view models: property notification by expression and the dispatcher of
    /// the thread that created the view model, for handlers that arrive on other threads.
    /// </summary>
    public abstract class ViewModelBase : DevExpress.Mvvm.ViewModelBase
    {
        protected ViewModelBase()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        protected Dispatcher Dispatcher { get; }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(PropertyExtensions.GetPropertyName(property));
        }
    }
}
