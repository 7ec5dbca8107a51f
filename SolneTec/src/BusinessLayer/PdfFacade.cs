/*
 * Produces PDF files from printable documents or from a caller-supplied print action, by driving
 * whichever supported PDF printer is found on the machine, or a direct generator for small jobs.
 * Detection results and the chosen printer name are cached in static fields, so every instance
 * uses the same printer in the same priority order. A print run always goes PreparePdfPrinter,
 * then printing, then FinishPdfPrinter: prepare writes the target path and background into the
 * printer's own settings, and finish collects the job and waits for the file. The output is
 * written to LocalOutputFile and copied to OutputFile when the two paths differ.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using Internationalization;
using Microsoft.Win32;
using SolneTec.Modules.Documents;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Callers set FileName (and OutputFolder when the name has no directory), PrintableDocuments
    /// and Landscape, then call CreatePdfFile; WpfReportToPdf is the variant for a print callback
    /// and needs no documents.
    /// </summary>
    [SuppressMessage(
            "Microsoft.Naming",
            "CA1720:DoNotUseBuiltInTypeAsMemberName",
            Justification="Known industry terms.")]
        public class PdfFacade
        {
            /// <summary>
            /// Registry path under the current user whose values steer the printer tested by
            /// IsCutePdfInstalled; written by SetCutePdfSettings and reset by CleanCutePdfSettings.
            /// </summary>
            private const string _cutePdfRegistryKey = @"SOFTWARE\Ixmemex PDF Printer";

            /// <summary>
            /// COM job queue obtained in PreparePdfPrinter and consumed and released in
            /// FinishPdfPrinter, so it only lives across one print run.
            /// </summary>
            private dynamic _pdfForgeJobQueue;
            private dynamic _bioPdfSettings;

            private string _pdfOutputFolder;
            private string _fileName;
            private Boolean _usePdfBackground = true;
            
            private IInformUser _progressMessage;

            /// <summary>
            /// Cached detection results; Unknown means not yet checked. Being static, one check
            /// serves the whole process, and no member here resets them, so a printer installed
            /// later stays unseen while the process runs.
            /// </summary>
            private static Trivalent _cutePdfInstalled;
            private static Trivalent _microsoftPdfPrinterInstalled;
            private static Trivalent _pdfForgeInstalled;
            private static Trivalent _bioPdfInstalled;

            /// <summary>
            /// Cached on first read of LocalOutputFile; later changes to FileName or OutputFolder
            /// on the same instance do not move it.
            /// </summary>
            private string _localOutputFile;
            private static string _printerName;

            public PdfFacade()
            {
            }

            /// <summary>
            /// Shows a message box and returns false on the first failed check, so the user only
            /// sees one problem at a time. Passing false skips the document check, which
            /// WpfReportToPdf relies on because it prints through a callback.
            /// </summary>
            private bool CheckSettings(bool usePrintableDocuments = true)
            {
                if (!IsPdfPrinterInstalled)
                {
                    MessageBox.Show(I.T("De Ixmemex PDF Printer (of een andere ondersteunde pdf printer) is niet geïnstalleerd. Neem contact op met Ixmemex of uw systeembeheerder voor het installeren van een ondersteunde pdf printer."),
                                                I.T("Geen pdf-printer gevonden"),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk);
                    return false;
                }

                // Check which of the outputreport settings are not OK.
                if (usePrintableDocuments)
                {
                    if (PrintableDocuments == null || PrintableDocuments.Count == 0)
                    {
                        MessageBox.Show(I.T("Er is geen document opgegeven om naar pdf om te zetten."));
                        return false;
                    }
                }

                // Checks the raw fields instead of OutputFolder, so a folder that is set but
                // missing passes here and only fails later when OutputFolder throws.
                if (String.IsNullOrWhiteSpace(_fileName) || String.IsNullOrWhiteSpace(_pdfOutputFolder))
                {
                    MessageBox.Show(I.T("Er is geen bestandsnaam of padnaam opgegeven om het pdf-bestand op te slaan."));
                    return false;
                }
                   
                return true;
            }

            /// <summary>
            /// No try/catch here, so an IxmemexException from PreparePdfPrinter or from the
            /// OutputFolder getter reaches the caller, unlike in CreatePdfFile.
            /// </summary>
            public void WpfReportToPdf(Action printCommand)
            {
                // Check which of the outputreport settings are not OK.
                if (CheckSettings(false))
                {
                    PreparePdfPrinter();
                    printCommand();
                    FinishPdfPrinter();

                    // Both properties throw if the folder is missing; when the output was
                    // redirected to a temp file, this copy is what puts it in the requested place.
                    if (LocalOutputFile != OutputFile)
                    {
                        FolderManagement.CopyFile(LocalOutputFile, OutputFile);
                    }
                }
            }

            /// <summary>
            /// The progress target is kept in a field so SetProgressMessage can report from the
            /// later steps; null disables reporting.
            /// </summary>
            public void CreatePdfFile(IInformUser progressMessage = null)
            {
                _progressMessage = progressMessage;

                // Check which of the outputreport settings are not OK.
                if (!CheckSettings())
                {
                    return;
                }

                try
                {
                    SetProgressMessage(I.T("Bezig bestand {0} te genereren.", FileName));

                    // Up to 20 delete attempts 250 ms apart, about 5 seconds in total; DoEvents
                    // keeps the window responsive while another program may be closing the file.
                    // Delete failures are ignored because the loop re-checks existence.
                    int i = 0;
                    // Delete the old document if exists.
                    while (FolderManagement.FileExists(OutputFile) && i < 20)
                    {
                        try
                        {
                            FolderManagement.DeleteFile(OutputFile);
                        }
                        catch
                        {
                        }
                        i += 1;
                        Application.DoEvents();
                        Thread.Sleep(250);
                    }

                    // Refuses to continue rather than let the printer fail or prompt on a locked
                    // file.
                    if (FolderManagement.FileExists(OutputFile))
                    {
                        MessageBox.Show(I.T("Kan bestand '{0}' niet verwijderen. Het is geopend door een ander programma. Sluit het andere programma en probeer het opnieuw.", OutputFile));
                        return;
                    }


                    // The direct generator is used only when the setting is 1 and the total page
                    // count over all documents is below 10. For example, three documents of 4
                    // pages each give 12, so the PDF printer is used even with the setting on.
                    var freeSpirePdfToGeneratePdf = Configuration.Instance.GetSettingAsInteger("PdfGenerator", 0) == 1;
                    var maxFreeSpirePdfPageCount = PrintableDocuments.Sum(doc => doc.PageCount);
                    if (freeSpirePdfToGeneratePdf && maxFreeSpirePdfPageCount < 10)
                    {
                        UseFreeSpirePdfToGeneratePdfFile();
                    }
                    else
                    {
                        UsePdfPrinterToGeneratePdfFile();
                    }

                    // Same copy step as in WpfReportToPdf; it is skipped when the printer could
                    // write to the requested path directly.
                    if (LocalOutputFile != OutputFile)
                    {
                        FolderManagement.CopyFile(LocalOutputFile, OutputFile);
                    }
                }
                catch (IxmemexException e)
                {
                    MessageBox.Show(e.Message);
                }
            }

            /// <summary>
            /// Writes straight to LocalOutputFile without any PDF printer, so no prepare or finish
            /// step and no background handling happens on this path.
            /// </summary>
            private void UseFreeSpirePdfToGeneratePdfFile()
            {
                var generator = new DocumentPdfGenerator()
                {
                    Documents = PrintableDocuments,
                    Landscape = Landscape,
                    OutputFile = LocalOutputFile
                };
                generator.GeneratePdfFile();

            }

            /// <summary>
            /// The prepare call must come before printing because it configures where the printer
            /// writes; FinishPdfPrinter then blocks until the file appears or the wait runs out.
            /// </summary>
            private void UsePdfPrinterToGeneratePdfFile()
            {
                PreparePdfPrinter();

                var printerSettings = GetPrinterSettings();

                var printer = new DocumentPrinter()
                {
                    Documents = PrintableDocuments,
                    Landscape = Landscape
                };
                printer.Print(printerSettings);

                SetProgressMessage(I.T("Bezig met sluiten van pdf-bestand . . ."));
                // Wait until the document is closed, after the last page is printed.
                FinishPdfPrinter();

            }

            /// <summary>
            /// PrintToFile is true only when none of the other three printers is found but the
            /// platform printer is, because that printer takes its target from PrintFileName; the
            /// others get their path from their own settings. With no printer at all it stays
            /// false, a case CheckSettings already blocks.
            /// </summary>
            private PrinterSettings GetPrinterSettings()
            {
                bool printToFile = false;
                if (IsCutePdfInstalled || IsPdfForgeInstalled || IsBioPdfInstalled)
                {
                    printToFile = false;
                }
                else if (IsMicrosoftPdfPrinterInstalled)
                {
                    printToFile = true;
                }

                return new PrinterSettings(){ PrinterName = PrinterName, PrintToFile = printToFile, PrintFileName = LocalOutputFile};
            }


            /// <summary>
            /// True when any of the four supported printers is found; each check runs at most once
            /// per process thanks to the cached static fields.
            /// </summary>
            public static bool IsPdfPrinterInstalled
            {
                get { return IsCutePdfInstalled || IsPdfForgeInstalled || IsBioPdfInstalled || IsMicrosoftPdfPrinterInstalled; }
            }

            private static bool IsCutePdfInstalled
            {
                get
                {
                    // Returns the cached answer when already known; otherwise queries the
                    // installed printers once and stores the result.
                    if (_cutePdfInstalled != Trivalent.Unknown) return TrivalentLogic.ToBool(_cutePdfInstalled);

                    _cutePdfInstalled = IsPrinterInstalled("Ixmemex PDF Printer").ToTrivalent();

                    return TrivalentLogic.ToBool(_cutePdfInstalled);
                }
            } 
            
            private static bool IsMicrosoftPdfPrinterInstalled
            {
                get
                {
                    if (_microsoftPdfPrinterInstalled != Trivalent.Unknown) return TrivalentLogic.ToBool(_microsoftPdfPrinterInstalled);

                    _microsoftPdfPrinterInstalled = IsPrinterInstalled("Microsoft Print to PDF").ToTrivalent();

                    return TrivalentLogic.ToBool(_microsoftPdfPrinterInstalled);
                }
            }

            /// <summary>
            /// Compares the given name with each installed printer name, ignoring case with
            /// invariant rules, so an exact name match is required apart from casing.
            /// </summary>
            private static bool IsPrinterInstalled(string searchForPrinter)
            {
                foreach (string printer in PrinterSettings.InstalledPrinters)
                {
                    if (printer.Equals(searchForPrinter, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }

            private static bool IsPdfForgeInstalled
            {
                get
                {
                    // Detected by the existence of either COM class name, not by the installed
                    // printer list.
                    if (_pdfForgeInstalled == Trivalent.Unknown) _pdfForgeInstalled = ComTools.Exists("PDFCreator.JobQueue", "PDFCreatorBeta.JobQueue").ToTrivalent();
                    
                    return TrivalentLogic.ToBool(_pdfForgeInstalled);
                }
            }

            private static bool IsBioPdfInstalled
            {
                get
                {
                    // Same COM-based detection as IsPdfForgeInstalled, with two alternative class
                    // names.
                    if (_bioPdfInstalled == Trivalent.Unknown) _bioPdfInstalled = ComTools.Exists("bioPDF.PDFPrinterSettings", "Bullzip.PDFPrinterSettings").ToTrivalent();

                    return TrivalentLogic.ToBool(_bioPdfInstalled);
                }
            }

            /// <summary>
            /// Throws IxmemexException when the folder is unset or missing, so OutputFile and
            /// LocalOutputFile throw as well; CreatePdfFile catches it and shows the message.
            /// </summary>
            public string OutputFolder
            {
                get
                {
                    // Every read re-checks the disk, so a folder deleted after being set makes
                    // this and the properties built on it throw.
                    if (FolderManagement.FolderExists(_pdfOutputFolder)) return _pdfOutputFolder;

                    throw new IxmemexException("CutePdfFacade.OutputFolder is not set or does not exist.", I.T("Er is niet opgegeven in welke map het pdf-bestand moet worden opgeslagen. Of de opgegeven map bestaat niet."));
                }
                set
                {
                    _pdfOutputFolder = value;
                }
            }

            /// <summary>
            /// A value containing a drive colon or a slash is split by the path helpers into name
            /// and folder, overwriting any folder set before; a plain name leaves the folder as it
            /// is.
            /// </summary>
            public string FileName
            {
                get { return _fileName; }
                set
                {
                    // If the filename contains a directory, set it separately.
                    if (value.ContainsOneOf(":", "/", @"\"))
                    {
                        _fileName = value.FromLastDirectorySeperator();
                        _pdfOutputFolder = value.TillLastDirectorySeperator();
                    }
                    else
                    {
                        _fileName = value;
                    }
                }
            }

            /// <summary>
            /// The documents to print as a PDF.
            /// </summary>
            public IList<PrintableDocument> PrintableDocuments { get; set; }

            /// <summary>
            /// True only when the flag is on, the documents agree on one non-blank background, and
            /// that file exists; a missing background file silently disables it.
            /// </summary>
            public Boolean UsePdfBackground
            {
                get { return (_usePdfBackground && !string.IsNullOrWhiteSpace(PdfBackground) && FolderManagement.FileExists(PdfBackground)); }
                set { _usePdfBackground = value; }
            }

            public string PdfBackground
            {
                get
                {
                    if (PrintableDocuments == null) return null;

                    // The documents must agree on one background. Null when they name different
                    // backgrounds (so none is used), and when there are no documents.
                    var backgrounds = PrintableDocuments.Select(doc => doc.PdfBackground).Distinct().ToList();
                    // When every document has a null background, Distinct yields one null entry
                    // and the result is null as well.
                    return backgrounds.Count == 1 ? backgrounds[0] : null;
                }
            }

            public Boolean Landscape { get; set; }

            /// <summary>
            /// The output file is the complete path to the pdf-file, including the file name.
            /// </summary>
            public string OutputFile
            {
                get
                {
                    // Goes through OutputFolder, so this throws when the folder is unset or
                    // missing.
                    return FolderManagement.CombinePaths(OutputFolder, FileName);
                }
            }

            /// <summary>
            /// OutputFile as a local file, because pdf printer only can use a local file. Of a file in a shared drive.
            /// </summary>
            public string LocalOutputFile
            {
                get
                {
                    // The first read decides between the real path and a temp file, and the same
                    // path is then used by prepare, print, finish and the final copy.
                    if (_localOutputFile != null) return _localOutputFile;

                    if (FolderManagement.IsOnLocalOrSharedDrive(OutputFile))
                    {
                        _localOutputFile = OutputFile;
                    }
                    else
                    {
                        // Make a temporary file.
                        _localOutputFile = PathTools.CreateTempFile(".pdf");
                    }

                    return _localOutputFile;
                }
            }

            /// <summary>
            /// Uses the same priority order as PreparePdfPrinter and FinishPdfPrinter, so the name
            /// printed to always matches the printer that was configured. The result is cached
            /// statically, and an empty string means no usable printer.
            /// </summary>
            public static string PrinterName
            {
                get
                {
                    if (_printerName == null)
                    {
                        if (IsCutePdfInstalled)
                        {
                            _printerName = "Ixmemex PDF Printer";
                        }
                        else if (IsPdfForgeInstalled)
                        {
                            // Takes the first printer reported by the COM object, index 0.
                            dynamic pdfCreator = GetPdfCreatorInstance();
                            var printers = pdfCreator.GetPDFCreatorPrinters;
                            _printerName = printers.GetPrinterByIndex(0);
                        }
                        else if (IsBioPdfInstalled)
                        {
                            // First compatible printer name, or empty when the COM call returns no
                            // array or an empty one.
                            _printerName = (((dynamic) GetBioPdfUtil()).GetCompatiblePrinters() as object[])
                                ?.Cast<string>().FirstOrDefault() ?? String.Empty;
                        }
                        else if (IsMicrosoftPdfPrinterInstalled)
                        {
                            _printerName = "Microsoft Print to PDF";
                        }
                        else
                        {
                            _printerName = string.Empty;
                        }
                    }

                    return _printerName;
                }
            }

            /// <summary>
            /// Exactly one branch runs, in fixed priority; a machine with several supported
            /// printers always uses the first one found. Throws when none is installed, which
            /// CheckSettings normally prevents.
            /// </summary>
            public void PreparePdfPrinter()
            {
                if (IsCutePdfInstalled)
                {
                    SetCutePdfSettings();
                }
                else if (IsPdfForgeInstalled)
                {
                    _pdfForgeJobQueue = GetPdfCreatorJobQueueInstance();
                    // The queue is initialized before printing so it can receive the job that the
                    // print step sends.
                    _pdfForgeJobQueue.Initialize();
                }
                else if (IsBioPdfInstalled)
                {
                    SetBioPdfSettings();
                }
                else if (IsMicrosoftPdfPrinterInstalled)
                {
                    SetMicrosoftPdfPrinterSettings();
                }
                else
                {
                    throw new IxmemexException("No PDF printer installed. Make sure Ixmemex PDF Printer or pdfforge PDFCreator is installed.", I.T("Geen pdf-printer gevonden. Installeer Ixmemex PDF Printer of pdfforge PDFCreator."));
                }
            }

            /// <summary>
            /// Must run after printing and follows the same priority as PreparePdfPrinter so it
            /// completes the job that was prepared.
            /// </summary>
            private void FinishPdfPrinter()
            {
                if (IsCutePdfInstalled)
                {
                    // CutePDF will be closed by itself.
                }
                else if (IsPdfForgeInstalled)
                {
                    try
                    {
                        // At least 10 seconds to be waited for the print job to arrive at the
                        // PDFCreator.
                        if (_pdfForgeJobQueue.WaitForJob(10) == false)
                        {
                            throw new IxmemexException("The print job didn't arrive at the PDFCreator.");
                        }

                        // The job's profile is set after it arrives, so background and viewer
                        // settings apply to this job only.
                        var _pdfForgeJob = _pdfForgeJobQueue.NextJob;
                        _pdfForgeJob.SetProfileByGuid("DefaultGuid");

                        // These are just to make sure the PDF is created 'silently', i.e. without a popup from PDFCreator
                        _pdfForgeJob.SetProfileSetting("OpenViewer", "False");
                        _pdfForgeJob.SetProfileSetting("OpenWithPdfArchitect", "False");

                        if (UsePdfBackground)
                        {
                            _pdfForgeJob.SetProfileSetting("BackgroundPage.Enabled", "True");
                            _pdfForgeJob.SetProfileSetting("BackgroundPage.Repetition", "RepeatLastPage");
                            _pdfForgeJob.SetProfileSetting("BackgroundPage.File", PdfBackground);
                        }
                        else
                        {
                            _pdfForgeJob.SetProfileSetting("BackgroundPage.Enabled", "False");
                        }

                        // Convert the print job to the desired output format.
                        _pdfForgeJob.ConvertTo(OutputFile);

                        // Both checks are needed: a finished job can still have failed.
                        if (!_pdfForgeJob.IsFinished || !_pdfForgeJob.IsSuccessful)
                        {
                            throw new IxmemexException("Could not generate PDF file.");
                        }
                    }
                    finally
                    {
                        // Runs on success and failure so the COM queue is not left held between
                        // runs.
                        _pdfForgeJobQueue.ReleaseCom();
                    }
                }

                // Waits at most 20 × 250 ms, about 5 seconds, and returns without an error if the
                // file never appears; the later copy then works on whatever exists.
                WaitTillFileExists(LocalOutputFile);

                // The registry values are cleared only after the file is there, so the printer has
                // read them for this job and later prints from other programs get the save dialog
                // again.
                if (IsCutePdfInstalled)
                {
                    CleanCutePdfSettings();
                }
            }

            private void WaitTillFileExists(string file)
            {
                int i = 0;
                while (!FolderManagement.FileExists(file) && i < 20)
                {
                    i += 1;
                    Application.DoEvents();
                    Thread.Sleep(250);
                }
            }
            

            /// <summary>
            /// Opens the key for writing and turns off the bypass, output path and background so
            /// the settings do not carry over to the next print.
            /// </summary>
            private void CleanCutePdfSettings()
            {
                using (RegistryKey cutePdfRegistry = Registry.CurrentUser.OpenSubKey(_cutePdfRegistryKey, true))
                {
                    if (cutePdfRegistry == null)
                    {
                        // CutePdf isn't installed.
                        return;
                    }

                    cutePdfRegistry.SetValue("BypassSaveAs", "0");
                    cutePdfRegistry.SetValue("OutputFile", string.Empty);
                    cutePdfRegistry.SetValue("AddBackground", "0");
                }
            }

            /// <summary>
            /// Creates the key when missing so the values can always be written before printing.
            /// BypassSaveAs 1 with an OutputFile makes the printer save to LocalOutputFile without
            /// asking.
            /// </summary>
            private void SetCutePdfSettings()
            {
                RegistryKey cutePdfRegistry = Registry.CurrentUser.OpenSubKey(_cutePdfRegistryKey, true);
                if (cutePdfRegistry == null)
                {
                    cutePdfRegistry = Registry.CurrentUser.CreateSubKey(_cutePdfRegistryKey);
                }

                using (cutePdfRegistry)
                {
                    cutePdfRegistry.SetValue("BypassSaveAs", "1");
                    cutePdfRegistry.SetValue("OutputFile", LocalOutputFile);
                    if (UsePdfBackground)
                    {
                        cutePdfRegistry.SetValue("AddBackground", "1");
                        // BackgroundFile is left unchanged in the else branch; AddBackground 0 is
                        // what switches it off.
                        cutePdfRegistry.SetValue("BackgroundFile", PdfBackground);
                    }
                    else
                    {
                        cutePdfRegistry.SetValue("AddBackground", "0");
                    }
                }
            }

            /// <summary>
            /// Nothing can be configured for this printer: the target path comes from
            /// GetPrinterSettings, and a requested background is only logged as a warning and then
            /// dropped.
            /// </summary>
            private void SetMicrosoftPdfPrinterSettings()
            {
                if (UsePdfBackground)
                {
                    LogLogic.LogWarning(LogLogic.Component.DocumentManagement, "Achtergrond niet toegevoegd aan pdf-bestand. 'Ixmemex PDF Printer' is niet gevonden. Ixmemex gebruikt nu 'Microsoft Print to PDF'. Deze pdf-printer ondersteunt geen pdf-achtergrond.");
                }
            }

            private void SetBioPdfSettings()
            {
                // The settings object is tied to PrinterName and all values are saved by
                // WriteSettings at the end, so they must be complete before printing starts.
                _bioPdfSettings = GetBioPdfSettings();
                _bioPdfSettings.PrinterName = PrinterName;
                _bioPdfSettings.SetValue("Output", LocalOutputFile);
                _bioPdfSettings.SetValue("ShowPDF", "no");
                // progress windows
                _bioPdfSettings.SetValue("ShowProgress", "no");
                _bioPdfSettings.SetValue("ShowProgressFinished", "no");
                _bioPdfSettings.SetValue("ShowSettings", "never");
                _bioPdfSettings.SetValue("ShowSaveAs", "never");
                _bioPdfSettings.SetValue("ConfirmOverwrite", "no");
                _bioPdfSettings.SetValue("RememberLastFileName", "no"); // don't remember the last save location
                _bioPdfSettings.SetValue("RememberLastFolderName", "no"); // same for folder name when used

                // Only landscape is written; portrait relies on the printer's existing or default
                // setting.
                if (Landscape)
                {
                    _bioPdfSettings.SetValue("Orientation", "landscape"); // one of "portrait" or "landscape"
                }

                if (UsePdfBackground)
                {
                    _bioPdfSettings.SetValue("Superimpose", PdfBackground); // none or file
                    _bioPdfSettings.SetValue("SuperimposeLayer", "bottom"); // bottom or top
                }
                else
                {
                    // An empty value clears any background left from an earlier run.
                    _bioPdfSettings.SetValue("Superimpose", string.Empty); // none or file
                }

                _bioPdfSettings.WriteSettings(true);
            }

            /// <summary>
            /// The Get* helpers create COM objects by class name, giving ComTools alternative names
            /// to try for the same component.
            /// </summary>
            private static dynamic GetBioPdfUtil()
            {
                return ComTools.GetInstance("biopdf.PdfUtil", "Bullzip.PdfUtil");
            }

            private static dynamic GetBioPdfSettings()
            {
                return ComTools.GetInstance("biopdf.PdfSettings", "Bullzip.PdfSettings");
            }

            private static dynamic GetPdfCreatorJobQueueInstance()
            {
                return ComTools.GetInstance("PDFCreator.JobQueue", "PDFCreatorBeta.JobQueue");
            }

            private static dynamic GetPdfCreatorInstance()
            {
                return ComTools.GetInstance("PDFCreator.PDFCreatorObj", "PDFCreatorBeta.PDFCreatorObj", "PDFCreatorBeta.PDFCreator");
            }

            /// <summary>
            /// No-op when CreatePdfFile was called without a progress target, or when only
            /// WpfReportToPdf has run on this instance.
            /// </summary>
            private void SetProgressMessage(string text)
            {
                if (_progressMessage == null) return;
                
                _progressMessage.Text = text;
            }
        }
    }
