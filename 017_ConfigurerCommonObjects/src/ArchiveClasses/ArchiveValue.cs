/*
 * Holds one named archive reading with its quality text, and drops the value to an empty string
 * when the quality is BAD.
 */
namespace Configurer.CommonObjects.ArchiveClasses
{
    public class ArchiveValue
    {
        public ArchiveValue(string name, string value, string commentary)
        {
            Name = name;
            Value = commentary == Archive.GeneralBad ? string.Empty : value;
            Commentary = commentary;
        }

        public string Name { get; }
        public string Value { get; }
        public string Commentary { get; }
    }
}
