/*
 * Base for finding installed Office programs. Each subtype lists candidate executable paths and
 * the document types it opens. PathToExe takes the first candidate that exists on disk and caches
 * the result, including "not found", so the disk is searched once per instance. The static list
 * holds one shared instance of Word, Excel and PowerPoint, so that cache lasts for the process.
 */
using System;
using System.Collections.Generic;
using Norlania.Library;
using Norlania.Library.DataTypes;
using System.IO;
using System.Linq;

namespace SolneTec.Modules.Microsoft365.Programs
{
    public abstract class OfficeProgram
    {
        protected abstract IEnumerable<String> GetPossiblePaths();

        public abstract IEnumerable<String> GetSupportedDocumentType();

        private String GetPathToExe()
        {
            foreach (var path in GetPossiblePaths())
            {
                // Registry lookups can come back empty, so blank candidates are skipped rather
                // than passed to File.Exists.
                if (!string.IsNullOrWhiteSpace(path))
                {
                    if (File.Exists(path))
                        return path;
                }
            }
            return null;
        }

        public string PathToExe
        {
            get
            {
                if (_isInstalled == Trivalent.True)
                {
                    return _pathToExe;
                }
                // Any state other than True or False means the search has not run yet.
                if (_isInstalled == Trivalent.False)
                {
                    return null;
                }
                _pathToExe = GetPathToExe();
                _isInstalled = TrivalentLogic.ToTrivalent(_pathToExe != null);
                return _pathToExe;
            }
        }

        public bool IsInstalled
        {
            get
            {
                return PathToExe != null;
            }
        }

        public static IEnumerable<OfficeProgram> GetAllOfficePrograms()
        {
            return _programs;
        }

        public static OfficeProgram GetOfficeProgramForDocumentType(string type)
        {
            // The match is exact and case-sensitive, so "XLSX" finds Excel but "xlsx" finds
            // nothing; a type no program lists gives null.
            return _programs.FirstOrDefault(program => program.GetSupportedDocumentType().Contains(type));
        }

        private static List<OfficeProgram> _programs = new List<OfficeProgram>()
        {
            new MicrosoftWord(),
            new MicrosoftExcel(),
            new MicrosoftPowerPoint()
        };

        private string _pathToExe;
        private Trivalent _isInstalled; // private, niet protected, omdat het alleen in deze class gebruikt wordt.
    }
}
