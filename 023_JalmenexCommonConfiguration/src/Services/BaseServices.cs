/*
 * Declares a small hierarchy of firmware service descriptions with a Name stored as an XML
 * attribute. The XmlInclude list on BaseService names the local-update and Pr200 subclasses, so
 * XmlSerializer can recognise them in members typed as BaseService.
 */
using System;
using System.Xml.Serialization;
using Jalmenex.CommonConfiguration.Extensions;
using Jalmenex.CommonConfiguration.Properties;

namespace Jalmenex.CommonConfiguration.Services
{
    [Serializable]
    [XmlInclude(typeof(FirmwareLocalUpdateService)),
     XmlInclude(typeof(FirmwarePr200Service))]
    public class BaseService
    {
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }
    }

    public abstract class FirmwareService : BaseService
    {
    }

    [Serializable]
    public abstract class FirmwareLocalUpdateService: FirmwareService
    {
        [System.Xml.Serialization.XmlAttribute]
        public string FirmwareInfoFileName { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string FirmwareCategory { get; set; }
    }

    /// <summary>
    /// These properties carry no XmlAttribute marks, so XmlSerializer would write them as child
    /// elements.
    /// </summary>
    public class FirmwareMxService: FirmwareService
    {
        public string Version { get; set; }
        public string FirmwareInfoFileName { get; set; }
    }

    [Serializable]
    public class FirmwarePr200Service : FirmwareLocalUpdateService
    {

    }
}
