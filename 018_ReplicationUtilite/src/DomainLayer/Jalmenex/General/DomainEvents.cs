/*
 * Keeps one shared list of event handlers, where registering returns a disposable that removes
 * that handler again. Raise calls every handler whose delegate type matches the event type, newest
 * registration first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReplicationUtilite.DomainLayer.Jalmenex.General
{
    /// <summary>
    /// Класс для работы с событиями.
    /// </summary>
    public static class DomainEvents
    {
        public sealed class DomainEventRegistrationRemover : IDisposable
        {
            private readonly Action _callOnDispose;
            internal DomainEventRegistrationRemover(Action callOnDispose)
            {
                if (callOnDispose == null)
                {
                    throw new ArgumentNullException("callOnDispose");
                }

                _callOnDispose = callOnDispose;
            }

            public void Dispose()
            {
                _callOnDispose();
            }
        }
        /// <summary>
        /// Holds handlers for every event type in one list, so Raise filters by delegate type.
        /// </summary>
        private static readonly List<Delegate> _actions = new List<Delegate>();


        /// <summary>
        /// Позволяет выполнить действие при возникновении значимого события.
        /// </summary>
        public static DomainEventRegistrationRemover RegisterHandler<T>(HandleDelegate<T> action) where T : DomainEvent
        {
            // Inserting at the front makes the most recent handler run first during Raise.
            _actions.Insert(0, action);

            return new DomainEventRegistrationRemover(() =>
            {
                // Removes only the first equal delegate, so a handler registered twice needs two
                // disposals.
                _actions.Remove(action);
            });
        }

        /// <summary>
        /// Вызов заренее определенных функций при возникновении сигнала
        /// </summary>
        /// <param name="event">Сигнал для обработчиков</param>
        /// <typeparam name="T">Тип сигнала</typeparam>
        public static void Raise<T>(T @event) where T : DomainEvent
        {
            // ToList takes a snapshot, so handlers may register or dispose others during dispatch
            // without breaking the loop.
            foreach (HandleDelegate<T> action in _actions.OfType<HandleDelegate<T>>().ToList())
            {
                action(@event);
            }
        }

        public delegate void HandleDelegate<in T>(T @event) where T : DomainEvent;

        public delegate T ReplaceDelegate<T>(T @event) where T : DomainEvent;
    }
}
