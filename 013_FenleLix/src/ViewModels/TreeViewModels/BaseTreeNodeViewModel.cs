/*
 * Supplies property change and value change notification for tree node view models. Derived
 * classes raise PropertyChanged either with a name or with a lambda such as () => Value, whose
 * member name is read from the expression.
 */
namespace FenleLix.ViewModels.TreeViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    public abstract class BaseTreeNodeViewModel : INotifyPropertyChanged
    {
        protected void OnPropertyChanged<T>(Expression<Func<T>> action)
        {
            string name = GetPropertyName(action);
            OnPropertyChanged(name);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            // The cast throws InvalidCastException unless the lambda body is a plain member
            // access, so callers must pass () => Property rather than a method call.
            var expression = (MemberExpression)action.Body;
            string name = expression.Member.Name;
            return name;
        }

        public event EventHandler ValueChanged;

        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
