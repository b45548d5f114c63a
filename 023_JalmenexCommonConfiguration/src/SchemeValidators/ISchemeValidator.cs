/*
 * Contract that decides whether an update from source to target is valid.
 */
using Jalmenex.CommonConfiguration.TreeNodes;

namespace Jalmenex.CommonConfiguration.SchemeValidators
{
    public interface ISchemeValidator
    {
        bool ValidateTreeUpdate(Node source, Node target);
    }
}
