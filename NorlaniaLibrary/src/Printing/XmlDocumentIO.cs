/*
 * Turns parsed XML nodes into printing objects and style definitions. DocumentTemplate hands each
 * head or foot section to PrintableObjectsFromXmlNode and the styles section to
 * StyleDefinitionsFromXmlNode, and reads section attributes through ReadAttribute. PrintableText
 * runs element text through ReplaceEscapedCharacters. Element and attribute names are compared
 * case-insensitively throughout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Norlania.Library.Converters;

namespace Norlania.Library.Printing
{
    public static class XmlDocumentIO
    {
        internal static ICollection<PrintableObject> PrintableObjectsFromXmlNode(XmlNode xmlParentNode, string file)
        {
            var output = new List<PrintableObject>();

            foreach (XmlNode childNode in xmlParentNode.ChildNodes)
            {
                // Each recognised element name maps to one printable type constructed from the
                // node. Other children are skipped, and document order is kept.
                switch (childNode.Name.ToLower())
                {
                    case "text":
                        output.Add(new PrintableText(childNode));
                        break;
                    case "line":
                        output.Add(new PrintableLine(childNode));
                        break;
                    case "table":
                        output.Add(new PrintableTable(childNode));
                        break;
                    case "image":
                        // Only images receive the template file path.
                        output.Add(new PrintableImage(childNode, file));
                        break;
                }
            }

            return output;
        }

        public static IDictionary<string, StyleDefinition> StyleDefinitionsFromXmlNode(XmlNode xmlParentNode)
        {
            // The capacity is only a hint taken from the child count, which may include non-style
            // nodes.
            var output = new Dictionary<string, StyleDefinition>(xmlParentNode.ChildNodes.Count);

            foreach(XmlNode childNode in xmlParentNode.ChildNodes)
            {
                if (childNode.Name.ToLower().Equals("style"))
                {
                    var style = ReadStyleDefinition(childNode);
                    // ReadStyleDefinition lowercases the ids, so two styles whose ids match after
                    // lowercasing make Add throw.
                    output.Add(style.Id, style);
                }
            }

            // Fathers are linked in a second pass, so a style may name a father defined later in
            // the XML. A father id with no matching style leaves Father unset without error.
            foreach(StyleDefinition style in output.Values)
            {
                StyleDefinition father;
                if (
                    style.FatherId != null &&
                    style.FatherId.Length > 0 &&
                    output.TryGetValue(style.FatherId, out father)
                    )
                {
                    style.Father = father;
                }
            }

            return output;
        }

        private static StyleDefinition ReadStyleDefinition(XmlNode styleDefinitionNode)
        {
            var output = new StyleDefinition();

            foreach(XmlAttribute attribute in styleDefinitionNode.Attributes)
            {
                if (attribute.Name.Equals("Name", StringComparison.OrdinalIgnoreCase))
                {
                    output.Name = attribute.Value;
                }
                else if (attribute.Name.Equals("ID", StringComparison.OrdinalIgnoreCase))
                {
                    // Id and FatherId are both lowercased, so father references match ids
                    // case-insensitively.
                    output.Id = attribute.Value.ToLower();
                }
                else if (attribute.Name.Equals("Father", StringComparison.OrdinalIgnoreCase))
                {
                    output.FatherId = attribute.Value.ToLower();
                }
            }

            // Only Font children are read. If there are several, later ones overwrite attributes
            // set by earlier ones.
            foreach (XmlNode child in styleDefinitionNode.ChildNodes)
            {
                if (child.Name.Equals("Font", StringComparison.OrdinalIgnoreCase))
                {
                    ReadFontDefinition(child, output);
                }
            }

            return output;
        }

        private static void ReadFontDefinition(XmlNode fontNode, StyleDefinition style)
        {
            foreach (XmlAttribute attribute in fontNode.Attributes)
            {
                if (attribute.Name.Equals("Family", StringComparison.OrdinalIgnoreCase))
                {
                    style.Family = attribute.Value;
                }
                else if (attribute.Name.Equals("Size", StringComparison.OrdinalIgnoreCase))
                {
                    style.Size = NorlaniaTypeConverter.ToFloat(attribute.Value);
                }
                else if (attribute.Name.Equals("LineHeight", StringComparison.OrdinalIgnoreCase))
                {
                    style.LineHeight = NorlaniaTypeConverter.ToFloat(attribute.Value);
                }
                else if (attribute.Name.Equals("Bold", StringComparison.OrdinalIgnoreCase))
                {
                    style.Bold = NorlaniaTypeConverter.ToBool(attribute.Value);
                }
                else if (attribute.Name.Equals("Italic", StringComparison.OrdinalIgnoreCase))
                {
                    style.Italic = NorlaniaTypeConverter.ToBool(attribute.Value);
                }
                else if (attribute.Name.Equals("Underline", StringComparison.OrdinalIgnoreCase))
                {
                    style.Underline = NorlaniaTypeConverter.ToBool(attribute.Value);
                }
                else if (attribute.Name.Equals("Uppercase", StringComparison.OrdinalIgnoreCase))
                {
                    style.Uppercase = NorlaniaTypeConverter.ToBool(attribute.Value);
                }
                else if (attribute.Name.Equals("Color", StringComparison.OrdinalIgnoreCase))
                {
                    // A leading # is parsed as an HTML colour, so "#FF0000" gives red. Otherwise
                    // the value is taken as a known colour name, and an unrecognised name yields a
                    // colour whose ARGB components are all zero.
                    if (attribute.Value.StartsWith("#"))
                    {
                        style.Color = new SolidBrush(ColorTranslator.FromHtml(attribute.Value));
                    }
                    else
                    {
                        style.Color = new SolidBrush(Color.FromName(attribute.Value));
                    }
                }

            }
        }

        /// <summary>
        /// Returns the value of the first attribute whose name matches case-insensitively, so
        /// "Height" matches "height". The default is used only when the node, its attribute list or
        /// the attribute is missing; an empty attribute value returns an empty string.
        /// </summary>
        public static string ReadAttribute(XmlNode node, string attributeName, string defaultValue)
        {
            if (node == null || node.Attributes == null)
            {
                return defaultValue;
            }

            foreach (XmlAttribute attr in node.Attributes)
            {
                if (attr.Name.Equals(attributeName, StringComparison.OrdinalIgnoreCase))
                {
                    return attr.Value;
                }
            }

            return defaultValue;
        }

        public static string ReplaceEscapedCharacters(string str)
        {
            if (str == null)
            {
                return string.Empty;
            }
            // Turns the two-character sequence backslash-n into a real line break and º into a
            // non-breaking space. The word-wrap code splits lines on line breaks and words only on
            // ordinary spaces, so "10ºkg" stays on one line. Null becomes an empty string.
            return str.Replace(@"\n", Environment.NewLine).Replace('º', '\x00A0');
        }
    }
}
