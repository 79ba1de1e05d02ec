/*
 * Maps the <localizations> root, whose <resource> elements sit directly under it with no wrapper
 * element.
 */
namespace GalleRex.Resources.Utils
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "localizations")]
    public class Localization
    {
        [XmlElement(ElementName = "resource")]
        public List<Resource> Resource { get; set; }
    }
}
