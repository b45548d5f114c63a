// Stand-in for DevExpress.Mvvm.BindableBase and ViewModelBase.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DevExpress.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public static string GetPropertyName<T>(Expression<Func<T>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> expression)
        {
            RaisePropertyChanged(GetPropertyName(expression));
        }

        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames)
                RaisePropertyChanged(name);
        }
    }

    public abstract class ViewModelBase : BindableBase, ISupportServices, ISupportParentViewModel
    {
        private IServiceContainer _serviceContainer;
        private object _parentViewModel;

        protected ViewModelBase() { }

        protected IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        IServiceContainer ISupportServices.ServiceContainer => ServiceContainer;

        object ISupportParentViewModel.ParentViewModel
        {
            get => _parentViewModel;
            set
            {
                if (_parentViewModel == value) return;
                _parentViewModel = value;
                OnParentViewModelChanged(value);
            }
        }

        protected virtual void OnParentViewModelChanged(object parentViewModel) { }

        protected T GetService<T>() where T : class => ServiceContainer.GetService<T>();

        protected T GetService<T>(string key) where T : class => ServiceContainer.GetService<T>(key);
    }
}
