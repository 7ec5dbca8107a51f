/*
 * Wraps one case and asks FolderManagement whether its documents folder exists or to create it,
 * turning a failed creation into an IOException.
 */
using System.IO;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.Modules.Documents
{
    /// <summary>
    /// The document folder of one case (Case.DocumentsFolder), on a drive or on Sharepoint.
    /// </summary>
    public class CaseDocuments
    {
        private readonly Case _case;

        private CaseDocuments(Case c)
        {
            _case = c;
        }

        /// <summary>
        /// Each call builds a new wrapper; nothing is cached.
        /// </summary>
        public static CaseDocuments GetInstance(Case c)
        {
            return new CaseDocuments(c);
        }

        public bool CaseFolderExists()
        {
            return FolderManagement.FolderExists(_case.DocumentsFolder);
        }

        public void CreateCaseFolder()
        {
            // Callers get no return value, so the exception is their only sign of failure.
            if (!FolderManagement.CreateFolder(_case.DocumentsFolder))
            {
                throw new IOException("Folder '" + _case.DocumentsFolder + "' could not be created.");
            }
        }
    }
}
