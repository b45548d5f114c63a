/*
 * Lets an object report whether it needs a password and check a given password.
 */
namespace Configurer.CommonObjects.CommunicationClasses
{
    public interface IPasswordProtected
    {
        bool IsPasswordProtected { get; }

        bool VerifyPassword(string password);
    }
}
