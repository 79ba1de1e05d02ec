/*
 * Maps one <culture key value> element, pairing a culture name with the text used for that
 * culture.
 */
namespace GalleRex.Resources.Utils
{
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "culture")]
    public class Culture
    {
        [XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
