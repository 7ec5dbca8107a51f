using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// Helpers for building and saving XML documents (exports).
    /// </summary>
    public static class XmlTools
    {
        /// <summary>
        /// A new element name with text as its content (empty for null).
        /// </summary>
        public static XmlElement CreateXmlTextElement(this XmlDocument doc, string name, string text)
        {
            XmlElement element = doc.CreateElement(name);
            element.InnerText = text ?? string.Empty;
            return element;
        }

        public static XmlAttribute CreateXmlAttribute(XmlDocument doc, string name, string value)
        {
            XmlAttribute attribute = doc.CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }

        /// <summary>
        /// Adds a child element name holding text, and returns it.
        /// </summary>
        public static XmlElement AppendTextChild(this XmlElement parent, string name, string text)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateXmlTextElement(name, text));
        }

        /// <summary>
        /// Adds the child element only when text is not empty.
        /// </summary>
        public static XmlElement AppendTextChildIfNotEmpty(this XmlElement parent, string name, string text)
        {
            return string.IsNullOrEmpty(text) ? null : parent.AppendTextChild(name, text);
        }

        /// <summary>
        /// Adds child unless it is null.
        /// </summary>
        public static void AppendChildOnlyIfNewChildHasValue(this XmlElement parent, XmlNode child)
        {
            if (child != null)
            {
                parent.AppendChild(child);
            }
        }

        /// <summary>
        /// The child elements whose name equals name, ignoring case (a copy, so they can be
        /// removed while looping).
        /// </summary>
        public static IList<XmlNode> SelectNodesCaseInsensitive(this XmlNode parent, string name)
        {
            return parent.ChildNodes.Cast<XmlNode>()
                .Where(node => node.NodeType == XmlNodeType.Element && string.Equals(node.Name, name, System.StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public static void SaveAsUtf8(this XmlDocument doc, string path)
        {
            Save(doc, path, new UTF8Encoding(false));
        }

        public static void SaveAsWindows1252(this XmlDocument doc, string path)
        {
            Save(doc, path, Encoding.GetEncoding(1252));
        }

        private static void Save(XmlDocument doc, string path, Encoding encoding)
        {
            if (doc.FirstChild is XmlDeclaration declaration)
            {
                declaration.Encoding = encoding.WebName;
            }
            using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Encoding = encoding, Indent = true }))
            {
                doc.Save(writer);
            }
        }
    }
}
