// Stand-in for DevExpress.Mvvm.UI.Interactivity: behaviors attached to an element through Interaction.Behaviors.
using System;
using System.Collections.Specialized;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior : Freezable
    {
        private readonly Type _associatedType;

        protected Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        public DependencyObject AssociatedObject { get; private set; }

        public bool IsAttached => AssociatedObject != null;

        public void Attach(DependencyObject obj)
        {
            if (obj == AssociatedObject) return;
            if (obj != null && !_associatedType.IsInstanceOfType(obj))
                throw new InvalidOperationException($"{GetType().Name} cannot be attached to {obj.GetType().Name}.");
            AssociatedObject = obj;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null) return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        public new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Attaches each added behavior to the owner element and detaches each removed one.</summary>
    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject _owner;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject owner)
        {
            _owner = owner;
            foreach (var behavior in this)
                behavior.Attach(owner);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Behavior behavior in e.OldItems)
                    behavior.Detach();
            if (_owner != null && e.NewItems != null)
                foreach (Behavior behavior in e.NewItems)
                    behavior.Attach(_owner);
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("BehaviorsInternal", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject d)
        {
            var behaviors = (BehaviorCollection)d.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                d.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(d);
            }
            return behaviors;
        }
    }
}
