/*
 * Validates a value and exposes the error message from validation.
 */
namespace Configurer.CommonObjects.Interfaces
{
    public interface IValidator
    {
        bool Validate(object value);

        string LastErrorMessage { get; }
    }
}
