/*
 * Makes a Dictionary subclass readable and writable by XmlSerializer: each entry becomes an item
 * element holding key and value elements, serialized with separate serializers for TKey and
 * TValue. WriteXml emits items inside the root element its caller opened; ReadXml consumes the
 * whole element, root included, and adds the entries to this instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Common
{
    /// <summary>
    /// Serializable Dictionary.
    /// It can be serialized with the XmlSerializer unlike the original <see cref="Dictionary{TKey,TValue}" />
    /// </summary>
    /// <typeparam name="TKey">Key type</typeparam>
    /// <typeparam name="TValue">Value type</typeparam>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // A self-closing root has no end tag, so after Read the method returns before the
            // end-element read below.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws on a key already present, so a duplicate key in the input or in the
                // dictionary aborts the read.
                this.Add(key, value);

                reader.ReadEndElement();
                // Skips whitespace so the loop test sees the next item or the root's end tag.
                reader.MoveToContent();
            }
            // Consumes the root end tag, leaving the reader past this element.
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
