/*
 * Holds one table column's width in centimetres, style name and text alignment, set by a
 * constructor or read from a column XML element. The table sums these widths across cell spans and
 * falls back to the column style when a cell has none.
 */
using System;
using System.Xml;
using Norlania.Library.Converters;

namespace Norlania.Library.Printing
{
   internal class PrintableTableCol : ICloneable
   {
      float _cmxWidth;
      string _style = String.Empty;
      TextAlignment _alignment;

      #region Constructors

      /// <summary>
      /// Style stays empty and alignment keeps its default value.
      /// </summary>
      public PrintableTableCol(float cmxWidth)
      {
         _cmxWidth = cmxWidth;
      }

      public PrintableTableCol(float cmxWidth, string style)
      {
         _cmxWidth = cmxWidth;
         _style = style;
      }

      public PrintableTableCol(float cmxWidth, TextAlignment alignment)
      {
         _cmxWidth = cmxWidth;
         _alignment = alignment;
      }

      public PrintableTableCol(XmlNode colNode)
      {
         ImportFromXml(colNode);
      }

      public PrintableTableCol(PrintableTableCol original)
      {
         _cmxWidth = original._cmxWidth;
         _style = original._style;
         _alignment = original._alignment;
      }

      #endregion

      #region Overrides of Definition

      public PrintableTableCol Clone()
      {
         return new PrintableTableCol(this);
      }

      Object ICloneable.Clone()
      {
         return Clone();
      }

      #endregion

      #region Methods for Template

      /// <summary>
      /// Attribute names match in any letter case; "textalignment" and "alignment" both set the
      /// alignment, and unknown attributes are ignored. An attribute that is absent leaves its
      /// field unchanged: width 0, empty style, default alignment.
      /// </summary>
      public void ImportFromXml(XmlNode colNode)
      {
         foreach (XmlAttribute attribute in colNode.Attributes)
         {
            switch (attribute.Name.ToLower())
            {
               case "width":
                  _cmxWidth = NorlaniaTypeConverter.ToFloat(attribute.Value);
                  break;
               case "style":
                  _style = attribute.Value;
                  break;
               case "textalignment":
               case "alignment":
                  _alignment = PrintableObject.ToTextAlignment(attribute.Value);
                  break;
            }
         }
      }
      #endregion

      #region Properties

      public float CmxWidth
      {
         get { return _cmxWidth; }
         set { _cmxWidth = value; }
      }

      public string Style
      {
         get { return _style; }
         set { _style = value; }
      }

      public TextAlignment TextAlignment
      {
         get { return _alignment; }
         set { _alignment = value; }
      }

      #endregion
   }
}
