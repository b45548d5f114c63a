/*
 * Declares a settings class that has no members.
 */
using System.Xml.Serialization;

namespace Jalmenex.CommonConfiguration.ConfigurationSettings
{
    public class JalmenexConfigSettings
    {
    }
}
