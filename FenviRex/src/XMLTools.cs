using System.IO;
using System.Text;
using System.Xml;

namespace FenviRex
{
    /// <summary>
    /// Helpers to read and build XML elements.
    /// </summary>
    public static class XMLTools
    {
        /// <summary>
        /// Returns the text of the node's first child element with that name, or the default if
        /// there is no such child.
        /// </summary>
        public static string GetChild(XmlNode node, string name, string defValue = null)
        {
            XmlNode child = node?.SelectSingleNode(name);
            return (child == null) ? defValue : child.InnerText;
        }

        /// <summary>
        /// Returns the value of the node's attribute, or the default if it has none.
        /// </summary>
        public static string GetAttr(XmlNode node, string name, string defValue = null)
        {
            XmlAttribute attr = node?.Attributes?[name];
            return (attr == null) ? defValue : attr.Value;
        }

        /// <summary>
        /// Returns the node's own text, without the text of its child elements, trimmed. Empty
        /// text gives the default.
        /// </summary>
        public static string GetValue(XmlNode node, string defValue)
        {
            if (node == null)
                return defValue;

            StringBuilder sb = new StringBuilder();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA || child.NodeType == XmlNodeType.SignificantWhitespace)
                    sb.Append(child.Value);
            }
            string val = sb.ToString().Trim();
            return string.IsNullOrEmpty(val) ? defValue : val;
        }

        /// <summary>
        /// Appends a child element holding the value, as a CDATA section when asked, so free text
        /// keeps its exact characters. A null value is written as empty.
        /// </summary>
        public static XmlElement AddXMLField(XmlElement parent, string name, string value, bool useCDATA)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlElement e = doc.CreateElement(name);
            if (useCDATA)
                e.AppendChild(doc.CreateCDataSection(value ?? string.Empty));
            else
                e.AppendChild(doc.CreateTextNode(value ?? string.Empty));
            parent.AppendChild(e);
            return e;
        }

        /// <summary>
        /// Appends an element with one field inside it, as &lt;name&gt;&lt;childName&gt;value&lt;/childName&gt;&lt;/name&gt;,
        /// and returns the outer element so more fields can be added to it.
        /// </summary>
        public static XmlElement AddXMLChild(XmlElement parent, string name, string childName, string value, bool useCDATA)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(e);
            AddXMLField(e, childName, value, useCDATA);
            return e;
        }

        /// <summary>
        /// Returns the node, or the whole document, as indented text. An XML declaration in the
        /// document is written as it stands.
        /// </summary>
        public static string Format(XmlNode node)
        {
            if (node == null)
                return string.Empty;

            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented, Indentation = 2 })
                {
                    node.WriteTo(xw);
                }
                return sw.ToString();
            }
        }
    }
}
