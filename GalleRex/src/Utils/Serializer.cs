/*
 * Writes an object to an XML file and reads one back with XmlSerializer. Both methods log
 * exceptions and swallow them. After a failed write the caller gets no error, and a failed read
 * returns default(T).
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

namespace GalleRex.Utils
{
    public class Serializer
    {
        public static void SerializeObject<T>(T serializableObject, string fileName)
        {
            if (serializableObject == null) { return; }

            try
            {
                var xmlDocument = new XmlDocument();
                // Uses the runtime type, so a derived instance is written with its own members
                // even when T is a base type.
                var serializer = new XmlSerializer(serializableObject.GetType());
                using (var stream = new MemoryStream())
                {
                    serializer.Serialize(stream, serializableObject);
                    // Rewinds the stream so XmlDocument reads the serialized XML from the start
                    // instead of from the end.
                    stream.Position = 0;
                    xmlDocument.Load(stream);
                    xmlDocument.Save(fileName);
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
        }

        public static T DeSerializeObject<T>(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) { return default(T); }

            var objectOut = default(T);

            try
            {
                // With XmlResolver set to null, external DTDs and entities are not fetched, here
                // or in the reader below.
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(fileName);
                string xmlString = doc.OuterXml;

                using (var read = new StringReader(xmlString)) 
                {
                    var outType = typeof(T);
                    var serializer = new XmlSerializer(outType);
                    using (XmlReader reader = new XmlTextReader(read) { XmlResolver = null })
                    {
                        objectOut = (T)serializer.Deserialize(reader);
                        reader.Close();
                    }

                    read.Close();
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }

            return objectOut;
        }
    }
}
