/*
 * Accepts or rejects a tree update from a source node to a target node according to their node
 * kinds.
 */
namespace Jalmenex.CommonConfiguration.SchemeValidators
{
    public class JalmenexConfigValidator : ISchemeValidator
    {
        /// <summary>
        /// An Attribute needs a non-null target that is not a Catalog, a Parameter target accepts
        /// only attributes, and an Attribute target accepts nothing. For example, a Parameter onto
        /// a Catalog passes.
        /// </summary>
        public bool ValidateTreeUpdate(TreeNodes.Node source, TreeNodes.Node target)
        {
            if (source == null)
                return false;

            if (target == null && source is TreeNodes.Attribute)
                return false;

            if (target is TreeNodes.Catalog && source is TreeNodes.Attribute)
                return false;

            if (target is TreeNodes.Parameter && !(source is TreeNodes.Attribute))
                return false;

            if (target is TreeNodes.Attribute)
                return false;

            return true;
        }
    }
}
