/*
 * Holds the host address and an ordered list of key/value results, which the caller serializes to
 * JSON or which this class serializes to XML with a UTF-8 declaration.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace riApp_tool
{
    /// <summary>
    /// StringWriter reports UTF-16 by default, and XmlSerializer writes that encoding into the XML
    /// declaration; overriding it makes the declaration say utf-8.
    /// </summary>
    public sealed class Utf8StringWriter : System.IO.StringWriter
    {
        public override System.Text.Encoding Encoding
        {
            get { return System.Text.Encoding.UTF8; }
        }
    }

    public class ReturnValue
    {
        /// <summary>
        /// This is a separate struct rather than the framework KeyValuePair, whose read-only
        /// properties XmlSerializer cannot fill; each entry is written as a Data element.
        /// </summary>
        [Serializable] [XmlType(TypeName = "Data")]
        public struct KeyValuePair<K, V>
        {
            public KeyValuePair(K k, V v) : this()
            {
                Key = k;
                Value = v;
            }


            public K Key { get; set; }
            public V Value { get; set; }
        }

        public string ip { get; set; }
        public List<KeyValuePair<string, string>> values { get; set; }

        public ReturnValue() {
            values = new List<KeyValuePair<string, string>>();
        }

        public void AddValue(string k, string v)
        {
            // Duplicate keys are kept as separate entries in insertion order.
            values.Add(new ReturnValue.KeyValuePair<string, string>(k, v));
        }
        
        public string ToXMLString()
        {
            XmlSerializer writer = new XmlSerializer(typeof(ReturnValue));
            Utf8StringWriter wr = new Utf8StringWriter();
            writer.Serialize(wr, this);
            return wr.ToString();
        }

    }

}
