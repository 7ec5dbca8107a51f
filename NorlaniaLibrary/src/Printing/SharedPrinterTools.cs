/*
 * Compares two printer settings by printer name, by default paper source name and, when both
 * printers support it, by duplex mode.
 */
using System.Drawing.Printing;


namespace Norlania.Library.Printing
{
   public static class SharedPrinterTools
   {
      /// <summary>
      /// Controleert of twee printers gelijk zijn.
      /// </summary>
      public static bool PrintersSettingsAreEqual(PrinterSettings printer1, PrinterSettings printer2)
      {
         try
         {
            // Two nulls count as equal, and one null as different.
            if (printer1 == null && printer2 == null)
            {
               return true;
            }

            if (printer1 == null || printer2 == null)
            {
               return false;
            }

            // controle printernaam.
            if (printer1.PrinterName != printer2.PrinterName)
            {
               return false;
            }

            // controle papierbron
            if (printer1.DefaultPageSettings.PaperSource.SourceName != printer2.DefaultPageSettings.PaperSource.SourceName)
            {
               return false;
            }

            // controle duplex
            if (printer1.CanDuplex && printer2.CanDuplex && printer1.Duplex != printer2.Duplex)
            {
               return false;
            }

            return true;
         }
         catch (InvalidPrinterException)
         {
            return false;
         }
      }
   }
}
