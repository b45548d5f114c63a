/*
 * Returns the depth of the deepest leaf under a catalog by recursing into subcatalogs. Called with
 * 0 on a root whose child has one child, it returns 2.
 */
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;

namespace Configurer.CommonObjects.Helpers
{
    public static class ParameterCatalogHelper
    {
        public static int GetCatalogDepth(ParameterCatalogue catalog, int currentDepth)
        {
            if (!catalog.SubCatalogues.Any())
            {
                return currentDepth;
            }

            return
                catalog.SubCatalogues.Select(subCatalog => GetCatalogDepth(subCatalog, currentDepth + 1)).ToList()
                    .Max();
        }
    }
}
