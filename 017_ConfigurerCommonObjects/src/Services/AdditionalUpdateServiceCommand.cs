/*
 * Immutable bundle of an async command, its name, and the error message and title that go with it.
 * The constructor stores each argument as given without checks.
 */
using System;
using System.Threading.Tasks;

namespace Configurer.CommonObjects.Services
{
    public class AdditionalUpdateServiceCommand
    {
        public AdditionalUpdateServiceCommand(
            Func<Task> command,
            string commandName,
            string errorMessage,
            string errorTitle)
        {
            Command = command;
            CommandName = commandName;
            ErrorMessage = errorMessage;
            ErrorTitle = errorTitle;
        }

        public Func<Task> Command { get; }
        public string CommandName { get; }
        public string ErrorMessage { get; }
        public string ErrorTitle { get; }
    }
}
