namespace Configurer.CommonObjects.Interfaces
{
    // Specification Pattern interface for generics
    public interface ISpecification<in T>
    {
        /// <summary>
        /// Checks if a entity of type T meets the requirements of the current specification, resulting in a boolean output.
        /// </summary>
        /// <param name="entity">Pass in an entity type that will be evaluated within the current specification.<param>
        bool IsSatisfied(T entity);
    }
}
