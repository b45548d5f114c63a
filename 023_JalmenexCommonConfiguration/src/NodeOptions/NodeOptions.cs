/*
 * Defines marker options that can be attached to a tree node; most carry only a Name and show a
 * localized label through ToString. The XmlInclude list on the base lets XmlSerializer round-trip
 * any of the ten listed subclasses inside a list typed as NodeOption, recording the concrete type
 * with each element. Two options carry data: an external identifier of any type, and a save order
 * number that ToString shows.
 */
using System;
using System.Xml.Serialization;
using Jalmenex.CommonConfiguration.Extensions;
using Jalmenex.CommonConfiguration.Properties;

namespace Jalmenex.CommonConfiguration.NodeOptions
{
    [Serializable]
    [XmlInclude(typeof(OnlineCheckOption)),
     XmlInclude(typeof(ConflictCheckOption)),
     XmlInclude(typeof(TimeServiceOption)),
     XmlInclude(typeof(SaveConfigServiceOption)),
     XmlInclude(typeof(DeviceInfoOption)),
     XmlInclude(typeof(ExternalIdOption)),
     XmlInclude(typeof(AttributesOption)),
     XmlInclude(typeof(VersionInfoOption)),
     XmlInclude(typeof(RebootOption)),
     XmlInclude(typeof(AutoDiscoverDeviceOption))]
    public class NodeOption
    {
        /// <summary>
        /// Written as an XML attribute, and labelled in the property grid through the resource key
        /// rather than the property name.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute, LocalizedDisplayName(nameof(Resources.Name))]
        public string Name { get; set; }
    }

    [Serializable]
    public class AttributesOption : NodeOption
    {
        public override string ToString()
        {
            return Resources.AttributesOptionCheck;
        }
    }

    [Serializable]
    public class DeviceInfoOption : NodeOption
    {
        public override string ToString()
        {
            return Resources.DeviceInfoOptionName;
        }
    }

    [Serializable]
    public class AutoDiscoverDeviceOption : NodeOption
    {
        public override string ToString()
        {
            return Resources.DiscoverDeviceOptionName;
        }
    }

    [Serializable]
    public class ExternalIdOption : NodeOption
    {
        public ExternalIdOption(object id)
        {
            Id = id;
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the object before it
        /// fills members; Id stays null until then.
        /// </summary>
        public ExternalIdOption()
        {
        }

        public object Id { get; set; }

        /// <summary>
        /// With no Id, only the localized name is shown. Otherwise the Id's own ToString follows a
        /// dash, so an Id of 5 gives the name followed by " - 5".
        /// </summary>
        public override string ToString()
        {
            if(Id == null)
                return $"{Resources.ExternalIdOptionName}";
            return $"{Resources.ExternalIdOptionName} - {Id}";
        }
    }

    [Serializable]
    public class OnlineCheckOption : NodeOption
    {
        public override string ToString()
        {
            return Resources.OnlineCheckOptionName;
        }
    }

    [Serializable]
    public class ConflictCheckOption : NodeOption
    {
        public override string ToString()
        {
            return Resources.ConflictCheckOptionName;
        }
    }

    [Serializable]
    public class TimeServiceOption : NodeOption
    {
        public override string ToString()
        {
            return Resources.TimeServiceOptionCheck;
        }
    }

    [Serializable]
    public class VersionInfoOption : NodeOption
    {
        public override string ToString()
        {
            return Resources.VersionInfoOptionName;
        }
    }

    [Serializable]
    public class RebootOption: NodeOption
    {
        public override string ToString()
        {
            return Resources.RebootOption;
        }
    }

    [Serializable]
    public class SaveConfigServiceOption : NodeOption
    {
        public int Order { get; set; }
        /// <summary>
        /// XmlSerializer creates the object through this constructor and then sets Order, which
        /// stays 0 until that happens.
        /// </summary>
        public SaveConfigServiceOption()
        {

        }
        public SaveConfigServiceOption(int order)
        {
            Order = order;
        }

        /// <summary>
        /// The order is shown even when it is 0, giving the localized label followed by " - order
        /// 0".
        /// </summary>
        public override string ToString()
        {
            return $"{Resources.SaveConfigServiceOptionCheck} - order {Order}";
        }
    }
}
