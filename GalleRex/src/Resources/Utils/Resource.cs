/*
 * Maps one <resource> element: its key, the default value used when no culture matches, and the
 * per-culture <culture> overrides nested inside it.
 */
namespace GalleRex.Resources.Utils
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "resource")]
    public class Resource
    {
        [XmlElement(ElementName = "culture")]
        public List<Culture> Culture { get; set; }
        [XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
