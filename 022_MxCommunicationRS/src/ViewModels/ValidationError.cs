/*
 * Validation outcomes for start and end inputs; None means no error.
 */
namespace MxCommunicationRS.ViewModels
{
    public enum ValidationError
    {
        None,
        StartValue,
        StartRange,
        EndValue,
        EndRange
    }
}
