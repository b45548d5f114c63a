/*
 * Immutable message carrying a password string exactly as passed in.
 */
namespace FenleLix.Messages
{
    public class PasswordWasEnteredMessage
    {
        public string Password { get; }

        public PasswordWasEnteredMessage(string password)
        {
            Password = password;
        }
    }
}
