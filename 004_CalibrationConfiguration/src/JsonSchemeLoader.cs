/*
 * Reads the JSON schema embedded as a manifest resource in the executing assembly and parses it
 * into a JSchema. The resource is chosen by name match, and its text is read in full before
 * parsing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Schema;

namespace Calibration.Configuration
{
    public class JsonSchemeLoader
    {
        public JSchema Load()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            // This is a substring match, so a name like "Calibration.Scheme.json" is found; if
            // several names match, the first one listed wins.
            string resourceName = GetResourceFromAssembly(assembly.GetManifestResourceNames().ToList(), "Scheme.json"); 

            string strSchema = string.Empty;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (StreamReader stRead = new StreamReader(stream))
                {
                    strSchema = stRead.ReadToEnd();
                }
            }

            // Invalid schema text throws here, which propagates to the deserializer's constructor.
            return JSchema.Parse(strSchema);
        }

        private static string GetResourceFromAssembly(List<string> allResourcesNames, string targetResource)
        {
            foreach (var resourcesName in allResourcesNames)
            {
                if (resourcesName.Contains(targetResource))
                {
                    return resourcesName;
                }
            }

            // An empty name means no resource contained the target text.
            return string.Empty;
        }
    }
}
