// Stand-in for DevExpress.Mvvm.UI.ServiceBase: a behavior that registers itself, under its Name, in the
// service container of its element's view model.
using System.Windows;
using System.Windows.Markup;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI
{
    [RuntimeNameProperty("Name")]
    public abstract class ServiceBase : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(ServiceBase), new PropertyMetadata(null));

        private IServiceContainer _container;

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            Register(AssociatedObject.DataContext);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            _container?.UnregisterService(this);
            _container = null;
            base.OnDetaching();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) => Register(e.NewValue);

        private void Register(object dataContext)
        {
            _container?.UnregisterService(this);
            _container = (dataContext as ISupportServices)?.ServiceContainer;
            _container?.RegisterService(Name, this);
        }
    }
}
