/*
 * Keeps a fixed catalogue of file types, each with an Included flag that the boolean properties
 * switch on and off, and renders the included ones with ToString as a FileDialog.Filter string of
 * label|pattern pairs. The order is a combined entry when more than one non-wildcard type is
 * included, then each included type sorted by name, and the "*" entry last when AllFiles is set.
 * Lookups by extension choose the entry that lists the extension with the fewest extensions, so a
 * shared extension such as "xml" resolves to the single-extension XML entry. IsSupportedExtension
 * and SupportedExtensions read the same flags.
 */
using Internationalization;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;

namespace Norlania.GUI
{
    /// <summary>
    /// Builds a dialog filter string that is supposed to be used as FileDialog.Filter
    /// </summary>
    public class DialogFilterBuilder
    {
        private class FileType
        {
            /// <summary>
            /// The title shown in the dialog filter, e.g. "Tekstbestand"
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The extension, e.g. "txt"
            /// </summary>
            public string[] Extensions { get; set; }
           
            public bool Included { get; set; } = false;

            public string MakeFilter()
            {
                // Callers filter on Included first, so in ToString this null is never reached.
                if (!Included)
                    return null;

                // The Replace turns an extension given with a leading dot into the same pattern:
                // ".txt" becomes "*.txt", just like "txt".
                var dotEtsCombined = Extensions.Select(extension => $"*.{extension}".Replace("..", ".")).ToList();
                // For the Word entry this gives "Microsoft Word (*.docx,*.doc)|*.docx;*.doc", with
                // the translated name.
                var fileFilter = $"{Name} ({dotEtsCombined.JoinSkipEmpty(",")})|{dotEtsCombined.JoinSkipEmpty(";")}";
                return fileFilter;
            }
        }

        /// <summary>
        /// Exactly one entry lists "*", which the Single call in ToString relies on; "xml" appears
        /// in three entries.
        /// </summary>
        private List<FileType> _allFileTypes = new List<FileType>()
        {
            new FileType(){Name = "Alle bestanden".T(), Extensions = new[]{"*"}},
            new FileType(){Name = "Ixmemex-licentiebestand".T(), Extensions = new[]{"urioslicense", "xml"}},
            new FileType(){Name = "PDF-bestand".T(), Extensions = new[]{"pdf"}},
            new FileType(){Name = "CSV-bestand".T(), Extensions = new[]{"csv"}},
            new FileType(){Name = "XML-bestand".T(), Extensions = new[]{"xml"}},
            new FileType(){Name = "Afbeelding".T(), Extensions = new[]{"bmp", "gif", "jpeg", "jpg", "jpe", "png", "tif", "tiff"}},
            new FileType(){Name = "Microsoft Excel".T(), Extensions = new[]{"xlsx"}},
            new FileType(){Name = "Microsoft Word".T(), Extensions = new[]{"docx", "doc"}},
            new FileType(){Name = "Applicatie".T(), Extensions = new[]{"exe"}},
            new FileType(){Name = "Visual Basic Script".T(), Extensions = new[]{"vbs"}},
            new FileType(){Name = "SQL-script".T(), Extensions = new[]{"sql"}},
            new FileType(){Name = "ADF Auditfile".T(), Extensions = new[]{"adf"}},
            new FileType(){Name = "ADF XML Auditfile".T(), Extensions = new[]{"xaf", "xml"}},
            new FileType(){Name = "E-mailbestand".T(), Extensions = new[]{"msg", "eml"}},
            new FileType(){Name = "Tekstbestand".T(), Extensions = new[]{"txt"}},
            new FileType(){Name = "KING".T(), Extensions = new[]{"asc"}},
        };

        public override string ToString()
        {
            var filters = new List<string>();

            // A lone included type gets no combined entry, because it would repeat that type's own
            // entry.
            if (CountFileTypesExcludingAll() > 1)
            {
                filters.Add(CombinedFilter());
            }

            filters.AddRange(_allFileTypes.Where(fileType => fileType.Included && !fileType.Extensions.Contains("*"))
                .OrderBy(fileType => fileType.Name).Select(fileType => fileType.MakeFilter()));

            if (AllFiles)
            {
                filters.Add(_allFileTypes.Single(fileType => fileType.Extensions.Contains("*")).MakeFilter());
            }

            return filters.JoinSkipEmpty("|");
        }

        private int CountFileTypesExcludingAll() => _allFileTypes.Count(fileType => fileType.Included && !fileType.Extensions.Contains("*"));

        private string CombinedFilter()
        {
            var filterNames = new List<string>();
            var combinationFilters = new List<string>();

            // Names and patterns are sorted separately, so with Pdf and Csv the entry becomes
            // "CSV-bestand, PDF-bestand (*.csv,*.pdf)|*.csv;*.pdf", using the translated names.
            foreach (var fileType in _allFileTypes.Where(fileType => fileType.Included && !fileType.Extensions.Contains("*")))
            {
                filterNames.Add(fileType.Name);
                combinationFilters.AddRange(fileType.Extensions.Select(extension => $"*.{extension}"));
            }

            filterNames.Sort();
            combinationFilters.Sort();

            var combinedFilter = filterNames.JoinSkipEmpty(", ") + " (" + combinationFilters.JoinSkipEmpty(",") + ")|" + combinationFilters.JoinSkipEmpty(";");
            return combinedFilter;
        }

        public bool GetStatus(string extension) => GetFileTypeByExtension(extension).Included;

        public void SetStatus(string extension, bool included) => GetFileTypeByExtension(extension).Included = included;

        /// <summary>
        /// For "xml" the single-extension XML entry wins over the two-extension licence and audit
        /// entries; an extension that is not listed makes First throw InvalidOperationException.
        /// </summary>
        private FileType GetFileTypeByExtension(string extension) => _allFileTypes.OrderBy(fileType => fileType.Extensions.Count()).First(fileType => fileType.Extensions.Contains(extension));

        public bool IsSupportedExtension(string extension)
        {
            // With AllFiles set every extension is accepted, including ones outside the catalogue.
            if (AllFiles)
                return true;

            // Leading and trailing dots are removed, but the match is case-sensitive, so "PDF"
            // does not match "pdf".
            extension = extension.Trim('.');
            return _allFileTypes.Any(fileType => fileType.Included && fileType.Extensions.Contains(extension));
        }

        #region Public accessor functions
        /// <summary>
        /// Includes "*" when AllFiles is set.
        /// </summary>
        public IEnumerable<string> SupportedExtensions => _allFileTypes.Where(fileType => fileType.Included).SelectMany(fileType => fileType.Extensions);

        public bool Csv { get => GetStatus("csv"); set => SetStatus("csv", value); }
        public bool Excel { get => GetStatus("xlsx"); set => SetStatus("xlsx", value); }
        public bool Word { get => GetStatus("docx"); set => SetStatus("docx", value); }
        /// <summary>
        /// Each property stands for its whole entry through one representative extension: Images
        /// toggles every image extension at once through "png".
        /// </summary>
        public bool Images { get => GetStatus("png"); set => SetStatus("png", value); }
        public bool Pdf { get => GetStatus("pdf"); set => SetStatus("pdf", value); }
        public bool Xml { get => GetStatus("xml"); set => SetStatus("xml", value); }
        public bool VisualBasicScript { get => GetStatus("vbs"); set => SetStatus("vbs", value); }
        public bool Executable { get => GetStatus("exe"); set => SetStatus("exe", value); }
        public bool Sql { get => GetStatus("sql"); set => SetStatus("sql", value); }
        public bool AdfAudit { get => GetStatus("adf"); set => SetStatus("adf", value); }
        public bool XmlAudit { get => GetStatus("xaf"); set => SetStatus("xaf", value); }
        public bool Email { get => GetStatus("msg"); set => SetStatus("msg", value); }
        public bool Text { get => GetStatus("txt"); set => SetStatus("txt", value); }
        public bool King { get => GetStatus("asc"); set => SetStatus("asc", value); }
        public bool IxmemexLicenseFile { get => GetStatus("urioslicense"); set => SetStatus("urioslicense", value); }
        public bool AllFiles { get => GetStatus("*"); set => SetStatus("*", value); }
        #endregion
    }
}
