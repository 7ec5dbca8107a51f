/*
 * Paints a label's text either rotated as a whole or one character at a time around a circle. The
 * four properties each store a value and invalidate, and OnPaint reads them all. The radius is 90%
 * of half the smaller client side. Each character is translated to a point on that circle,
 * rotated, drawn, and the transform reset before the next. Text is kept in its own field, which
 * the override reads and writes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Norlania.GUI
{
  /// <summary>
  /// a set of enums that provide options for the control class
  /// </summary>
  public enum Direction { Normal, Clockwise };
  /// <summary>
  /// Rotate turns the whole string; Arc spaces characters by the measured string width; Circle
  /// spreads them evenly round the full circle.
  /// </summary>
  public enum Orientation { Rotate, Arc, Circle };

  /// <summary>
  /// custom Label control that supports rotation as well as the representation
  /// of text in circular orientation style.
  /// </summary>
  public class OrientedTextLabel : Label
  {
    /// <summary>
    /// In degrees: converted to radians for the trig in OnPaint, passed to RotateTransform as
    /// degrees.
    /// </summary>
    private double rotationAngle;
    /// <summary>
    /// The Text override reads and writes only this field, not the base Label text.
    /// </summary>
    private string text;
    private Orientation textOrientation;
    private Direction textDirection;

    /// <summary>
    /// constructor
    /// </summary>
    public OrientedTextLabel()
    {
      this.rotationAngle = 0;
      this.textOrientation = Orientation.Rotate;
    }

    /// <summary>
    /// the angle of which the text should be rotated
    /// </summary>
    [Description("Rotation Angle"), Category("Appearance")]
    public double RotationAngle
    {
      get
      {
        return this.rotationAngle;
      }
      set
      {
        this.rotationAngle = value;
        Invalidate();
      }
    }

    /// <summary>
    /// the kind of text orientation
    /// </summary>
    [Description("Kind of Text Orientation"), Category("Appearance")]
    public Orientation TextOrientation
    {
      get
      {
        return this.textOrientation;
      }
      set
      {
        this.textOrientation = value;
        Invalidate();
      }
    }

    /// <summary>
    /// the direction the text points
    /// </summary>
    [Description("Direction of the Text"), Category("Appearance")]
    public Direction TextDirection
    {
      get
      {
        return this.textDirection;
      }
      set
      {
        this.textDirection = value;
        Invalidate();
      }
    }

    /// <summary>
    /// the text to display on the label
    /// </summary>
    [Description("Display Text"), Category("Appearance")]
    public override string Text
    {
      get
      {
        return this.text;
      }
      set
      {
        this.text = value;
        Invalidate();
      }
    }

    /// <summary>
    /// draw the string based on the text orientation
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g = e.Graphics;

      StringFormat stringFormat = new StringFormat();
      stringFormat.Alignment = StringAlignment.Center;
      stringFormat.Trimming = StringTrimming.None;

      // A new brush is created in ForeColor on each paint.
      Brush brush = new SolidBrush(this.ForeColor);

      float stringWidth = g.MeasureString(text, Font).Width;
      float stringHeight = g.MeasureString(text, Font).Height;

      float radius = 0.0f;
      // For a 100x60 client the radius is 60*0.9/2 = 27.
      if (this.ClientRectangle.Width < this.ClientRectangle.Height)
      {
        radius = this.ClientRectangle.Width * 0.9f / 2;
      }
      else
      {
        radius = this.ClientRectangle.Height * 0.9f / 2;
      }

      switch (textOrientation)
      {
        case Orientation.Arc:
          // draws the text as an arc
          float anglePerCharacter = 2.0f * stringWidth / radius / text.Length;

          if (textDirection == Direction.Clockwise)
          {
            for (int i = 0; i < text.Length; i++)
            {
              // Points lie on a circle centred at (radius, radius); angle 0 is its leftmost point,
              // and growing angles move up toward the top.
              g.TranslateTransform(
                (float)(radius * (1 - Math.Cos(anglePerCharacter * i + rotationAngle / 180.0 * Math.PI))),
                (float)(radius * (1 - Math.Sin(anglePerCharacter * i + rotationAngle / 180.0 * Math.PI))));
              // Each glyph is turned by the base angle plus its own position angle in degrees,
              // less 90, so it follows the curve.
              g.RotateTransform(-90f + (float)rotationAngle + 180.0f * anglePerCharacter * i / (float)Math.PI);

              g.DrawString(text[i].ToString(), Font, brush,0.0f,0.0f);

              // Resetting makes the next character's translation start from the origin rather than
              // build on this one.
              g.ResetTransform();
            }
          }
          else
          {
            for (int i = 0; i < text.Length; i++)
            {
              // Here the sine term is added, so growing angles move down from the leftmost point,
              // and the rotation below is mirrored to match.
              g.TranslateTransform(
                (float)(radius * (1 - Math.Cos(anglePerCharacter * i + rotationAngle / 180.0 * Math.PI))),
                (float)(radius * (1 + Math.Sin(anglePerCharacter * i + rotationAngle / 180.0 * Math.PI))));
              g.RotateTransform(-90f - (float)rotationAngle - 180.0f * anglePerCharacter * i / (float)Math.PI);

              g.DrawString(text[i].ToString(), Font, brush, 0.0f, 0.0f);

              g.ResetTransform();
            }
          }
          break;

        case Orientation.Circle:
          // draws the text on a circle
          if (textDirection == Direction.Clockwise)
          {
            for (int i = 0; i < text.Length; i++)
            {
              // The step is 2π divided by the character count, so 8 characters sit 45 degrees
              // apart.
              g.TranslateTransform(
                (float)(radius * (1 - Math.Cos(2 * Math.PI / (double)text.Length * i + rotationAngle / 180.0 * Math.PI))),
                (float)(radius * (1 - Math.Sin(2 * Math.PI / (double)text.Length * i + rotationAngle / 180.0 * Math.PI))));
              g.RotateTransform(-90f + (float)rotationAngle + (360 / text.Length) * i);

              g.DrawString(text[i].ToString(), Font, brush,0.0f,0.0f);

              g.ResetTransform();
            }
          }
          else
          {
            for (int i = 0; i < text.Length; i++)
            {
              g.TranslateTransform(
                (float)(radius * (1 - Math.Cos(2 * Math.PI / (double)text.Length * i + rotationAngle / 180.0 * Math.PI))),
                (float)(radius * (1 + Math.Sin(2 * Math.PI / (double)text.Length * i + rotationAngle / 180.0 * Math.PI))));
              g.RotateTransform(-90f - (float)rotationAngle - (360 / text.Length) * i);

              g.DrawString(text[i].ToString(), Font, brush, 0.0f, 0.0f);

              g.ResetTransform();
            }
          }
          break;
        case Orientation.Rotate:
          double angle = rotationAngle / 180.0 * Math.PI;

          // Offsets the origin so the rotated text box is centred: at angle 0 this is ((W - w)/2,
          // (H - h)/2).
          g.TranslateTransform((float)(this.ClientRectangle.Width + stringHeight * Math.Sin(angle) - stringWidth * Math.Cos(angle)) / 2,
            (float)(this.ClientRectangle.Height - stringHeight * Math.Cos(angle) - stringWidth * Math.Sin(angle)) / 2);
          g.RotateTransform((float)rotationAngle);

          g.DrawString(text, Font, brush, 0f,0f);

          g.ResetTransform();
          break;

      }
    }
  }

}
