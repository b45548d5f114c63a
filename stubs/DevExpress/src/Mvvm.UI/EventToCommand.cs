// Stand-in for DevExpress.Mvvm.UI.EventToCommand: runs a command when the element raises the named event.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI
{
    public class EventToCommand : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommand), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventToCommand), new PropertyMetadata(null));

        private EventInfo _event;
        private Delegate _handler;

        /// <summary>
        /// A plain property read only in OnAttached, so setting it later moves no handler; in
        /// DevExpress EventName is a dependency property, and changing it resubscribes to the new
        /// event.
        /// </summary>
        public string EventName { get; set; }

        /// <summary>With no CommandParameter, the event's arguments are the command's parameter.</summary>
        public bool PassEventArgsToCommand { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _event = AssociatedObject.GetType().GetEvent(EventName)
                     ?? throw new InvalidOperationException($"{AssociatedObject.GetType().Name} has no event {EventName}.");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this,
                                               typeof(EventToCommand).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic));
            _event.AddEventHandler(AssociatedObject, _handler);
        }

        protected override void OnDetaching()
        {
            _event.RemoveEventHandler(AssociatedObject, _handler);
            base.OnDetaching();
        }

        private void OnEvent(object sender, EventArgs e)
        {
            var parameter = PassEventArgsToCommand && CommandParameter == null ? e : CommandParameter;
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
