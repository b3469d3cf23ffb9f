namespace jallaTia.Net.Net
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// A dns server a lookup asked; MXServerCollection.DNSServers holds them.
    /// </summary>
    public class DNSServer
    {
        public DNSServer()
        {
        }
    }

    /// <summary>
    /// Turns objects into XML text and back through the framework's XmlSerializer.
    /// </summary>
    public sealed class Serializer
    {
        private Serializer()
        {
        }

        public static string Serialize(object value)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(value.GetType()).Serialize(writer, value);
            return writer.ToString();
        }

        public static object Deserialize(Type type, string xml)
        {
            return new XmlSerializer(type).Deserialize(new StringReader(xml));
        }
    }
}
