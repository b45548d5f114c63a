/*
 * A named node in a tree of device parameters. Each node holds child catalogues, parameters,
 * options, locale ids, access rights and a link back to its parent. It is serialized as a data
 * contract with references kept, and it can be cloned and used as a clipboard item. Ids default to
 * a new Guid. FullName is built by walking the Parent chain up to the root.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using Configurer.CommonObjects.Interfaces;
using Jalmenex.Common.Tools;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    /// <summary>
    /// IsReference lets the serializer keep shared instances and the cycles formed by the Parent
    /// and SubCatalogues links.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ParameterCatalogue : ICloneable, IDeviceLocales, IClipboardItem
    {
        public ParameterCatalogue(
            string name,
            string noName,
            IEnumerable<int> locales,
            IList<ParameterCatalogue> subCatalogues,
            IList<Parameter> parameters,
            ParameterCatalogue parent,
            IEnumerable<IOption> options,
            AccessRights accessRights,
            object id = null)
        {
            // Null child and parameter lists become empty lists. Options gets no such check, and a
            // null there makes the List constructor throw ArgumentNullException.
            SubCatalogues = subCatalogues ?? new List<ParameterCatalogue>();
            Parameters = parameters ?? new List<Parameter>();
            Locales = locales;
            Options = new List<IOption>(options);
            Name = name;
            NoName = noName;
            Parent = parent;
            AccessRights = accessRights;
            Id = id ?? Guid.NewGuid();
        }

        /// <summary>
        /// This shorthand uses the name as NoName, with no locales or options and ReadWrite access,
        /// and the boxed int index becomes the Id.
        /// </summary>
        public ParameterCatalogue(string name, IList<ParameterCatalogue> subCatalogues, IList<Parameter> parameters, ParameterCatalogue parent, int index)
            : this(name, name, new int[0], subCatalogues, parameters, parent, new IOption[0], AccessRights.ReadWrite, index)
        {
        }

        [DataMember]
        public object Id { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public AccessRights AccessRights { get; private set; }

        [DataMember]
        public IList<ParameterCatalogue> SubCatalogues { get; private set; }

        [DataMember]
        public IList<Parameter> Parameters { get; private set; }

        [DataMember]
        public IEnumerable<IOption> Options { get; private set; }

        [DataMember]
        public ParameterCatalogue Parent { get; private set; }

        [DataMember]
        public IEnumerable<int> Locales { get; private set; }

        [DataMember]
        public string NoName { get; private set; }

        public string FullName
        {
            get
            {
                // The root contributes an empty string, so for root R with child A and grandchild
                // B, FullName of B is ".A.B", with a leading dot.
                if (Parent == null) return string.Empty;
                else return Parent.FullName + "." + Name;
            }
        }

        public override string ToString()
        {
            return Name + " -> " + base.ToString();
        }

        public void UpdateName(string newName)
        {
            Name = newName;
        }

        #region IClonable

        /// <summary>
        /// The copy is shallow. It shares the same child and parameter lists, parent, locales and
        /// Id, trims trailing NUL characters from Name, and copies Options into a new list.
        /// </summary>
        public object Clone()
        {
            var @new = new ParameterCatalogue(Name.TrimEnd('\0'), NoName, Locales, SubCatalogues, Parameters, Parent, Options, AccessRights, Id);

            return @new;
        }

        #endregion

        #region IClipboardItem Members

        /// <summary>
        /// A catalogue carries no value, communication id or additional id as a clipboard item, so
        /// those getters return null.
        /// </summary>
        public object GetValue()
        {
            return null;
        }

        public ParameterCatalogue GetParent()
        {
            return Parent;
        }

        public object GetId()
        {
            return Id;
        }

        public object GetCommunicationId()
        {
            return null;
        }

        public object GetAdditionalId()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Each read builds a new placeholder with no access and an Id of boxed int 0, so two reads
        /// are different instances.
        /// </summary>
        public static ParameterCatalogue Empty
        {
            get
            {
                return new ParameterCatalogue("__empty", "-1", new int[] { }, new List<ParameterCatalogue>(), new List<Parameter>(), null, new List<IOption>(), AccessRights.None, 0);
            }
        }
    }

}
