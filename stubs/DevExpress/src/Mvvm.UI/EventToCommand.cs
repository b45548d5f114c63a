// Stand-in for DevExpress.Mvvm.UI.EventToCommand: a behavior that runs a command when its element raises
// an event.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// Runs Command when the element raises the event named EventName (Loaded by default), with
    /// CommandParameter, or the event's arguments when PassEventArgsToCommand is set and no parameter is.
    /// </summary>
    public class EventToCommand : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommand), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventToCommand), new PropertyMetadata(null));

        private EventInfo _event;
        private Delegate _handler;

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

        public string EventName { get; set; } = "Loaded";

        public bool PassEventArgsToCommand { get; set; }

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
