/*
 * Reads, shows and applies printer settings kept in Configuration under keys formed by a purpose
 * prefix plus "Printer", "Tray" or "Duplex". SetPrinterSettings takes a printer name, tray and
 * duplex flag from configuration, from the controls or from arguments, and builds a
 * PrinterSettings, or returns null for the default-printer sentinel. ReadLocalPrinterSetting and
 * the Fill methods load the same values into a printer combo, a tray combo and a duplex check box,
 * which PrinterSettingControls links together. CheckLocalPrinterSetting handles a stored name that
 * carries a session or redirection marker and no longer resolves: it replaces that name with an
 * installed printer whose name starts with the text before the marker.
 * CheckAllLocalPrinterSettings runs that check in the background.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using SolneTec.BusinessLayer;

namespace SolneTec
{
    public static class PrinterTools
    {
        /// <summary>
        /// Key suffixes appended to the purpose prefix. For example, "PrintingCopyInvoice" +
        /// PRINTER gives "PrintingCopyInvoicePrinter".
        /// </summary>
        public static readonly string PRINTER = "Printer";
        public static readonly string TRAY = "Tray";
        public static readonly string DUPLEX = "Duplex";

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalFree(IntPtr hMem);
        /// <summary>
        /// Sentinel for the system default printer. SetPrinterSettings yields null for it, and it
        /// is also the fallback value when no printer is configured.
        /// </summary>
        public static readonly string DEFAULT_PRINTER = "(standaard)";
        /// <summary>
        /// Markers that begin the varying tail of a printer name. A marker only counts when at
        /// least one character comes before it.
        /// </summary>
        private static readonly string[] PREFIX_KEY_PRINTER_WORDS = new[] { "in session", "in sessie", "(from", "(van", "(redirected" }; 
        /// <summary>
        /// Marker that ends the tail. Digits and whitespace directly before it are cut as well.
        /// </summary>
        private static readonly string[] POSTFIX_KEY_PRINTER_WORDS = new[] { "omgeleid)" };
        
        public struct PrinterSettingControls
        {
            public ComboBox PrinterComboBox;
            public ComboBox TrayComboBox;
            public CheckBox DuplexCheckBox;

            /// <summary>
            /// A default-constructed struct leaves all three controls null and wires no handler, so
            /// this constructor must be used.
            /// </summary>
            public PrinterSettingControls(bool isInitialized)
            {
                this.PrinterComboBox = new Norlania.GUI.NorlaniaComboBox();
                this.TrayComboBox = new Norlania.GUI.NorlaniaComboBox();
                this.DuplexCheckBox = new CheckBox();
                // The Tag lets OnPrintSettingsTextChanged find the tray combo that belongs to this
                // printer combo.
                this.PrinterComboBox.Tag = this.TrayComboBox;

                // Each change of the printer text refills the tray list for the new name.
                this.PrinterComboBox.TextChanged += PrinterTools.OnPrintSettingsTextChanged;
            }
        }

        public static void SetPrinterSettings(string configurationString, out PrinterSettings printerSettings)
        {
            string printerName = Configuration.Instance.GetSettingAsString(configurationString + PrinterTools.PRINTER, PrinterTools.DEFAULT_PRINTER);
            string trayName = Configuration.Instance.GetSettingAsString(configurationString + PrinterTools.TRAY, String.Empty);
            bool duplex = Configuration.Instance.GetSettingAsBoolean(configurationString + PrinterTools.DUPLEX, false);

            // The delegate overload receives these stored values. An empty stored name gets the
            // configured default again there.
            SetPrinterSettings(configurationString, out printerSettings, printerName, trayName, duplex);
        }

        public static void SetPrinterSettings(string configurationString, out PrinterSettings printerSettings, PrinterSettingControls controls)
        {
            // Empty printer text in the combo falls back to the configured name in the delegate
            // overload.
            SetPrinterSettings(configurationString, out printerSettings, controls.PrinterComboBox.Text, controls.TrayComboBox.Text, controls.DuplexCheckBox.Checked);
        }

        public static void SetPrinterSettings(string configurationString, out PrinterSettings printerSettings, string printerName, string trayName, bool duplex)
        {
            // Null tells the caller to use the default printer. It is the result for the sentinel
            // and for an empty name.
            printerSettings = null;

            if (String.IsNullOrEmpty(printerName))
            {
                printerName = Configuration.Instance.GetSettingAsString(configurationString + PrinterTools.PRINTER, PrinterTools.DEFAULT_PRINTER);
            }

            /* Indien GEEN inlezen waarde op (standaard)) 
             * waarde opstarten 
             * */
            if (printerName != DEFAULT_PRINTER && !string.IsNullOrEmpty(printerName))
            {
                // A fresh PrinterSettings starts from the driver's defaults. The code then changes
                // only the tray and the duplex mode.
                printerSettings = new PrinterSettings();
                printerSettings.PrinterName = printerName;

                if (!String.IsNullOrEmpty(trayName))
                {
                    // Tray names are compared trimmed and case-insensitively, which matches the
                    // trimmed names the Fill methods put in the tray combo.
                    trayName = trayName.Trim();

                    PageSettings pageSettings = printerSettings.DefaultPageSettings;

                    // When no source matches, the printer's default paper source stays in place.
                    foreach (PaperSource paperSource in printerSettings.PaperSources)
                    {
                        if (paperSource.SourceName.Trim().Equals(trayName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            pageSettings.PaperSource = paperSource;
                            // Where DefaultPageSettings is a fresh copy (.NET), the tray is written
                            // back through the DEVMODE; Mono returns its own kept object.
                            if (!ReferenceEquals(pageSettings, printerSettings.DefaultPageSettings))
                            {
                                // GetHdevmode allocates a global memory block. SetHdevmode copies
                                // from that block, and GlobalFree in finally releases it even when
                                // the copy throws.
                                IntPtr hDevMode = printerSettings.GetHdevmode(pageSettings);
                                try
                                {
                                    printerSettings.SetHdevmode(hDevMode);
                                }
                                finally
                                {
                                    GlobalFree(hDevMode);
                                }
                            }
                            break;
                        }
                    }
                }

                // The duplex flag is ignored for a printer that cannot print double-sided. Checked
                // gives Vertical double-sided printing, unchecked gives single-sided.
                if (printerSettings.CanDuplex)
                {
                    printerSettings.Duplex = duplex ? Duplex.Vertical : Duplex.Simplex;
                }
            }
        }

        public static void ReadLocalPrinterSetting(string configurationString, PrinterSettingControls controls)
        {
            string printerName = Configuration.Instance.GetSettingAsString(configurationString + PrinterTools.PRINTER, PrinterTools.DEFAULT_PRINTER);
            string trayName = Configuration.Instance.GetSettingAsString(configurationString + PrinterTools.TRAY, String.Empty);

            // An empty stored name is shown as the default sentinel, so the combo never stays
            // blank.
            if (String.IsNullOrEmpty(printerName))
            {
                controls.PrinterComboBox.Text = PrinterTools.DEFAULT_PRINTER;
            }
            else
            {
                controls.PrinterComboBox.Text = printerName;
            }

            // An empty tray leaves the tray text as it is. That text may already have been cleared
            // by the refill the printer text change triggered.
            if (!String.IsNullOrEmpty(trayName))
            {
                controls.TrayComboBox.Text = trayName;
            }

            // Set after the printer text, whose change handler only touches the tray combo.
            controls.DuplexCheckBox.Checked = Configuration.Instance.GetSettingAsBoolean(configurationString + PrinterTools.DUPLEX, false);
        }

        public static PrinterSettings.PaperSourceCollection GetPaperSources(string printerName)
        {
            // Reads the paper sources the named printer reports. The caller gets the collection
            // without the settings object.
            PrinterSettings printerSettings = new PrinterSettings();
            printerSettings.PrinterName = printerName;
            return printerSettings.PaperSources;
        }

        public static void FillComboBoxWithPrinters(ComboBox comboBoxPrinter)
        {
            // Sorting places the sentinel among the installed names rather than at a fixed
            // position.
            comboBoxPrinter.Sorted = true;
            // Items are appended without clearing, so each combo is expected to be filled once.
            comboBoxPrinter.Items.Add(PrinterTools.DEFAULT_PRINTER);

            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                comboBoxPrinter.Items.Add(printer);
            }
        }

        public static void FillComboBoxWithPaperSources(ComboBox comboBoxTray, string printerName)
        {
            // Clears the text too, so a tray of the previous printer is not kept for the new one.
            comboBoxTray.Items.Clear();
            comboBoxTray.Text = String.Empty;

            foreach (PaperSource paperSource in PrinterTools.GetPaperSources(printerName))
            {
                comboBoxTray.Items.Add(paperSource.SourceName.Trim());
            }
        }

        public static void FillComboBoxWithPaperSources(ComboBox comboBoxTray, PrinterSettings printerSettings)
        {
            comboBoxTray.Items.Clear();
            comboBoxTray.Text = String.Empty;

            foreach (PaperSource paperSource in printerSettings.PaperSources)
            {
                comboBoxTray.Items.Add(paperSource.SourceName.Trim());
            }
        }

        /// <summary>
        /// Runs on every text change, typed characters included, and so refills the tray list for
        /// each partial name.
        /// </summary>
        private static void OnPrintSettingsTextChanged(object sender, EventArgs e)
        {
            if (!(sender is ComboBox comboBox))
            {
                return;
            }

            // Only a printer combo whose Tag holds the tray combo, as set by
            // PrinterSettingControls, is handled.
            if (!(comboBox.Tag is ComboBox controlComboBox))
            {
                return;
            }

            FillComboBoxWithPaperSources(controlComboBox, comboBox.Text);
        }

        public static void CheckLocalPrinterSetting(string configurationString)
        {
            string printerName = Configuration.Instance.GetSettingAsString(configurationString + PrinterTools.PRINTER, PrinterTools.DEFAULT_PRINTER);
            
            if (String.IsNullOrEmpty(printerName))
            {
                return;
            }

            // -1 means no marker found yet. Otherwise readPoint holds the smallest cut position
            // among all markers.
            int readPoint = -1;

            foreach (string keyword in PREFIX_KEY_PRINTER_WORDS)
            {
                int pos = printerName.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
                // IndexOf gives -1 when the marker is absent. Position 0 is skipped too, because
                // no name would remain before it.
                if (pos <= 0) continue;
                readPoint = (readPoint < 0) ? pos : Math.Min(readPoint, pos);
            }
            foreach (string keyword in POSTFIX_KEY_PRINTER_WORDS)
            {
                int pos = printerName.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
                // Backs up over digits and spaces before the marker. For "Laser 12 omgeleid)", the
                // marker is at 9, and backing over ' ', '2', '1' and ' ' gives 5, which keeps
                // "Laser".
                while (pos > 0 && (char.IsDigit(printerName, pos - 1) || char.IsWhiteSpace(printerName, pos - 1)))
                {
                    pos--;
                }

                if (pos <= 0) continue;

                readPoint = (readPoint < 0) ? pos : Math.Min(readPoint, pos);
            }

            // A name without any marker is left untouched, valid or not.
            if (readPoint < 0)
            {
                return;
            }

            // A name with a marker that still resolves to a printer is kept.
            if (IsValid(printerName))
            {
                return;
            }

            // For "Laser (redirected 3)", the marker "(redirected" is at 6, so the search prefix
            // is "Laser".
            printerName = printerName.Substring(0, readPoint).Trim();

            foreach (string printerInstalled in PrinterSettings.InstalledPrinters)
            {
                // Installed printers are taken in enumeration order. The first one that starts
                // with the prefix, ignoring case, is stored.
                if (!printerInstalled.StartsWith(printerName, StringComparison.OrdinalIgnoreCase)) continue;

                // Writes the found name as a local setting under the same key. When nothing
                // matches, the stored name is left as it is.
                Configuration.Instance.SetLocalSetting(configurationString + PrinterTools.PRINTER, printerInstalled);
                return;
            }
        }

        public static void CheckAllLocalPrinterSettings()
        {
            // The call returns at once. The seven checks run on a pool thread, with no completion
            // handler attached.
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += OnCheckAllLocalPrinterSettingsDoWork;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Checks if the PrinterName is valid.
        /// </summary>
        /// <returns>Is the PrinterName is valid?</returns>
        public static bool IsValid(string printerName)
        {
            bool isValid = false;

            // Any exception from assigning the name or querying validity counts as an invalid
            // printer.
            try
            {
                // The PrintDocument only supplies a PrinterSettings to test the name against and
                // is disposed afterwards.
                using (PrintDocument printDocument = new PrintDocument())
                {
                    printDocument.PrinterSettings.PrinterName = printerName;

                    isValid = printDocument.PrinterSettings.IsValid;
                }
            }
            catch
            {
                isValid = false;
            }

            return isValid;
        }

        private static void OnCheckAllLocalPrinterSettingsDoWork(object sender, DoWorkEventArgs e)
        {
            // Purpose prefixes checked in turn. Each one is combined with PRINTER to form the
            // stored key.
            PrinterTools.CheckLocalPrinterSetting("PrintingFinalInvoice");
            PrinterTools.CheckLocalPrinterSetting("PrintingFinalInvoiceExtraPages");
            PrinterTools.CheckLocalPrinterSetting("PrintingFinalSpecification");
            PrinterTools.CheckLocalPrinterSetting("PrintingCopyInvoice");
            PrinterTools.CheckLocalPrinterSetting("PrintingCopySpecification");
            PrinterTools.CheckLocalPrinterSetting("PrintingConceptInvoice");
            PrinterTools.CheckLocalPrinterSetting("PrintingConceptSpecification");
        }
    }
}
