/*
 * Holds the protocol-independent part of a parameter description that each protocol subclass
 * passes up through this constructor.
 */
namespace Jalmenex.GraphicsUtility.AddParameterMesage.Models
{
    using System;
    using Configurer.CommonObjects.ConfigurationClasses;

    public abstract class ParameterMessage
    {
        public ParameterMessage(Guid id, string name, string fullName, ElementType elementType, object defaultValue)
        {
            this.Id = id;
            this.Name = name;
            // Null, empty or whitespace-only full names become an empty string, and any other full
            // name loses its leading and trailing whitespace, so "  Temp 1 " is stored as "Temp
            // 1".
            this.FullName = string.IsNullOrWhiteSpace(fullName) ? string.Empty : fullName.Trim();
            this.ElementType = elementType;
            this.DefaultValue = defaultValue;
        }

        public Guid Id { get; }

        public string Name { get; }

        public string FullName { get; }

        public ElementType ElementType { get; }

        public object DefaultValue { get; }
    }
}
