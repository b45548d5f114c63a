/*
 * Identifies which start or end value or range failed validation, if any.
 */
namespace FileConfigurationCommunication.InfrastructureLayer.ViewModels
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
