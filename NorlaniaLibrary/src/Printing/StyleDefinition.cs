/*
 * Describes a print style whose font family, size, line height, bold, italic, underline, uppercase
 * and color each fall back to the Father style when not set here, and to a built-in default when
 * no father sets them either. Unset values are marked by -1, null or Trivalent.Unknown. The Font
 * is built once from the resolved values and cached; setters that affect it drop the cache, so the
 * next read rebuilds it.
 */
using System;
using System.Drawing;

namespace Norlania.Library.Printing
{
   public class StyleDefinition
   {
      #region Fields

      string _name;
      string _id;
      string _fatherId;
      StyleDefinition _father;

      Font _font;
      string _family;
      float _size;

      DataTypes.Trivalent _bold;
      DataTypes.Trivalent _underline;
      DataTypes.Trivalent _italic;

      DataTypes.Trivalent _uppercase;

      SolidBrush _color;

      float _lineHeight;
      #endregion

      #region Constructors

      public StyleDefinition()
      {
         _name = String.Empty;
         _id = String.Empty;

         _father = null;

         _family = null;
         _size = -1;
         _bold = DataTypes.Trivalent.Unknown;
         _italic = DataTypes.Trivalent.Unknown;
         _underline = DataTypes.Trivalent.Unknown;

         _uppercase = DataTypes.Trivalent.Unknown;
         _lineHeight = -1f;
      }

      #endregion

      #region Properties

      public Font Font
      {
         get
         {
            // The cache is not dropped when the father's own values change later.
            if (_font == null)
            {
               var fontStyle = FontStyle.Regular;
               if (Bold)
                  fontStyle |= FontStyle.Bold;
               if (Italic)
                  fontStyle |= FontStyle.Italic;
               if (Underline)
                  fontStyle |= FontStyle.Underline;
               _font = new Font(Family, Size, fontStyle);
            }
            return _font;
         }
      }

      public string Id
      {
         get { return _id; }
         set { _id = value; }
      }

      public string Name
      {
         get { return _name; }
         set { _name = value; }
      }

      public string Family
      {
         // A null or empty family falls back to the father's family, then to Arial.
         get { return _family != null && _family.Length > 0 ? _family : _father != null ? _father.Family : "Arial"; }
         set
         {
            _family = value;
            _font = null;
         }
      }
      public float Size
      {
         get 
         { 
            // A positive size wins; otherwise the father's size is used. With no father, an unset
            // size of -1 gives 10, and any other value is returned as stored, so 0 stays 0.
            if (_size > 0)
               return _size;
            if (_father != null)
               return _father.Size;
            return _size < 0 ? 10 : _size;
         }
         set
         {
            _size = value;
            _font = null;
         }
      }
      public float LineHeight
      {
         get
         {
            // Uses the same fallback as Size, with 1 as the default line height.
            if (_lineHeight > 0)
               return _lineHeight;
            if (_father != null)
               return _father.LineHeight;
            return _lineHeight < 0 ? 1 : _lineHeight;
         }
         set 
         { 
            _lineHeight = value; 
         }
      }

      public bool Bold
      {
         // A set value wins, even false over a father's true; Unknown defers to the father, or
         // gives false without one.
         get { return _bold != DataTypes.Trivalent.Unknown ? DataTypes.TrivalentLogic.ToBool(_bold) : 
            _father != null && _father.Bold; }
         set
         {
            _bold = DataTypes.TrivalentLogic.ToTrivalent(value);
            _font = null;
         }
      }
      public bool Italic
      {
         get { return _italic != DataTypes.Trivalent.Unknown ? DataTypes.TrivalentLogic.ToBool(_italic) : 
            _father != null && _father.Italic; }
         set
         {
            _italic = DataTypes.TrivalentLogic.ToTrivalent(value);
            _font = null;
         }
      }
      public bool Underline
      {
         get { return _underline != DataTypes.Trivalent.Unknown ? DataTypes.TrivalentLogic.ToBool(_underline) :
            _father != null && _father.Underline; }
         set
         {
            _underline = DataTypes.TrivalentLogic.ToTrivalent(value);
            _font = null;
         }
      }

      public bool Uppercase
      {
         get { return _uppercase != DataTypes.Trivalent.Unknown ? DataTypes.TrivalentLogic.ToBool(_uppercase) :
            _father != null && _father.Uppercase; }
         set
         {
            // Uppercase does not affect the font, so the cache is kept.
            _uppercase = DataTypes.TrivalentLogic.ToTrivalent(value);
         }
      }

      public StyleDefinition Father
      {
         get { return _father; }
         set
         {
            _father = value;
            _font = null;
         }
      }

      public string FatherId
      {
         get { return _fatherId; }
         set { _fatherId = value; }
      }

      public SolidBrush Color
      {
         get
         {
            if (_color != null)
               return _color;
            if (_father != null)
               return _father.Color;
            // A new black brush is made on each call when no style in the chain has a color.
            return new SolidBrush(System.Drawing.Color.Black);
         }
         set { _color = value; }
      }

      #endregion

      public StyleDefinition Clone()
      {
         // Makes a shallow copy, so the clone shares the father, cached font and brush objects.
         return (StyleDefinition) MemberwiseClone();
      }
   }
}
