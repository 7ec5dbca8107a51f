/*
 * Printing functions for a printer graphics that report a fixed 100 dpi on both axes, whatever the
 * device's own resolution.
 */
using System.Drawing;

namespace Norlania.Library.Printing
{
   public class PrinterPrintingFunctions : GraphicsPrintingFunctions
   {
      public PrinterPrintingFunctions(Graphics graphics) : base(graphics)
      {
      }

      public override float DpiX
      {
         get { return 100; }
      }

      public override float DpiY
      {
         get { return 100; }
      }
   }
}
