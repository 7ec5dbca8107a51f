/*
 * Represents one table cell: its text, style, border, column span and optional If/Unless
 * conditions, read from a cell XML element or set from code. SubstituteVariables produces a
 * filled-in copy for printing: it blanks the text when a condition fails, and otherwise replaces
 * variables in text marked by "[%". The ContainsVariable flag is kept in step with the text, so
 * that check needs no scan.
 */
using System;
using System.Xml;

namespace Norlania.Library.Printing
{
   public class PrintableTableCell : ICloneable
   {
      bool _containsVariable;

      PrintableTable.Border _border;
      string _ifCondition;
      string _text = String.Empty;
      string _style = String.Empty;
      string _unlessCondition;

      int _colSpan = 1;

      #region Constructors

      public PrintableTableCell()
      {
      }

      public PrintableTableCell(XmlNode cellNode)
      {
         ImportFromXml(cellNode);
      }

      /// <summary>
      /// Copies every field except the If and Unless conditions, so a copy has none.
      /// </summary>
      public PrintableTableCell(PrintableTableCell original)
      {
         _text = original._text;
         _style = original._style;
         _containsVariable = original._containsVariable;
         _border = original._border;
         _colSpan = original._colSpan;
      }

      #endregion

      #region Overrides of Definition

      public PrintableTableCell Clone()
      {
         return new PrintableTableCell(this);
      }

      Object ICloneable.Clone()
      {
         return Clone();
      }

      #endregion

      #region Methods for Template

      void ImportFromXml(XmlNode cellNode)
      {
         _style = XmlDocumentIO.ReadAttribute(cellNode, "Style", String.Empty);
         // InnerText joins all the text under the element; escaped characters are replaced before
         // the "[%" check.
         _text = XmlDocumentIO.ReplaceEscapedCharacters(cellNode.InnerText);
         _containsVariable = _text.Contains("[%");
         
         string colSpan = XmlDocumentIO.ReadAttribute(cellNode, "ColSpan", String.Empty);
         int colSpanValue = 1;
         // A missing or non-numeric ColSpan keeps the span at 1.
         if (!String.IsNullOrEmpty(colSpan) && Int32.TryParse(colSpan, out colSpanValue))
            _colSpan = colSpanValue;

         // Null means no condition; an attribute that is present, even if empty, is evaluated.
         _ifCondition = XmlDocumentIO.ReadAttribute(cellNode, "If", null);
         _unlessCondition = XmlDocumentIO.ReadAttribute(cellNode, "Unless", null);
      }
      #endregion

      #region Properties

      public string Text
      {
         get { return _text; }
         set
         {
            _text = value;
            // Null text clears the flag instead of throwing.
            _containsVariable = (_text!=null) && _text.Contains("[%");
         }
      }

      public string Style
      {
         get { return _style; }
         set { _style = value; }
      }

      public PrintableTable.Border Border
      {
         get { return _border; }
         set { _border = value; }
      }

      public int ColSpan
      {
         get { return _colSpan; }
         set { _colSpan = value; }
      }

      public bool ContainsVariable
      {
         get { return _containsVariable; }
      }

      #endregion

      /// <summary>
      /// The If test blanks the text when its condition substitutes to empty, and the Unless test
      /// blanks it when its condition substitutes to anything else. Variable substitution then runs
      /// only on text that is still non-empty and marked as containing a variable.
      /// </summary>
      public PrintableTableCell SubstituteVariables(ITemplateBody templateBody)
      {
         PrintableTableCell substitutedCell = Clone();

         if (_ifCondition != null && PrintableObject.SubstituteVariables(_ifCondition, templateBody) == String.Empty)
            substitutedCell._text = String.Empty;

         if (_unlessCondition != null && PrintableObject.SubstituteVariables(_unlessCondition, templateBody) !=  String.Empty)
            substitutedCell._text = String.Empty;


         if (substitutedCell._text != string.Empty && substitutedCell.ContainsVariable)
            substitutedCell._text = PrintableObject.SubstituteVariables(_text, templateBody);


         return substitutedCell;
      }
   }
}
