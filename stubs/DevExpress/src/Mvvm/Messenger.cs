// Stand-in for DevExpress.Mvvm.Messenger: delivers each message to the actions registered for its type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    public interface IMessenger
    {
        void Register<TMessage>(object recipient, Action<TMessage> action);
        void Send<TMessage>(TMessage message);
        void Unregister(object recipient);
        void Unregister<TMessage>(object recipient, Action<TMessage> action);
    }

    public class Messenger : IMessenger
    {
        private static IMessenger _default;
        /// <summary>
        /// Recipients and actions are held strongly here until unregistered, unlike DevExpress,
        /// whose messenger holds weak references by default.
        /// </summary>
        private readonly List<Registration> _registrations = new List<Registration>();

        public static IMessenger Default
        {
            get => _default ?? (_default = new Messenger());
            set => _default = value;
        }

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (_registrations)
                _registrations.Add(new Registration(recipient, typeof(TMessage), action));
        }

        public void Send<TMessage>(TMessage message)
        {
            List<Registration> targets;
            lock (_registrations)
                targets = _registrations.Where(r => r.MessageType == typeof(TMessage)).ToList();
            foreach (var registration in targets)
            {
                // A handler may unregister a later recipient while the message is delivered.
                bool alive;
                lock (_registrations)
                    alive = _registrations.Contains(registration);
                if (alive)
                    ((Action<TMessage>)registration.Action)(message);
            }
        }

        public void Unregister(object recipient)
        {
            lock (_registrations)
                _registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient));
        }

        public void Unregister<TMessage>(object recipient)
        {
            lock (_registrations)
                _registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient) && r.MessageType == typeof(TMessage));
        }

        public void Unregister<TMessage>(object recipient, Action<TMessage> action)
        {
            lock (_registrations)
                _registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient) && r.MessageType == typeof(TMessage)
                                              && Equals(r.Action, action));
        }

        private sealed class Registration
        {
            public Registration(object recipient, Type messageType, Delegate action)
            {
                Recipient = recipient;
                MessageType = messageType;
                Action = action;
            }

            public object Recipient { get; }
            public Type MessageType { get; }
            public Delegate Action { get; }
        }
    }
}
