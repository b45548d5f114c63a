/*
 * Supplies property-grid category and display-name attributes whose text is looked up by resource
 * key in the project's Resources table when it is asked for, through one shared helper.
 */
using System;
using System.ComponentModel;
using Jalmenex.CommonConfiguration.Properties;

namespace Jalmenex.CommonConfiguration.Extensions
{
    class LocalizedCategoryAttribute : CategoryAttribute
    {
        readonly string _resourceName;

        public LocalizedCategoryAttribute (string resourceName)
        {
            _resourceName = resourceName;
        }

        /// <summary>
        /// The category text passed in is ignored; the key given to the constructor decides the
        /// result.
        /// </summary>
        protected override string GetLocalizedString (string value)
        {
            return ResourceExtension.GetResource (_resourceName);
        }
    }

    class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        readonly string _resourceName;

        public LocalizedDisplayNameAttribute (string resourceName)
        {
            _resourceName = resourceName;
        }

        public override string DisplayName {
            get { return ResourceExtension.GetResource (_resourceName); }
        }
    }

    static class ResourceExtension
    {
        /// <summary>
        /// A new ResourceManager is made on every call, and any exception during the lookup yields
        /// an empty string instead of propagating.
        /// </summary>
        internal static string GetResource (string name)
        {
            try
            {
                var rm = new System.Resources.ResourceManager(typeof(Resources));
                return rm.GetString(name);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
