/*
 * Stores client identification documents by copying each chosen file into a per-client folder
 * under the configured base folder, with a timestamp prefix on the file name. The path helpers
 * chain from the base folder to the client folder to the suggested file name. The message helper
 * explains why the base folder cannot be used.
 */
using Internationalization;
using System;
using SolneTec.BusinessLayer;
using SolneTec.Modules.Documents;
using Norlania.Library;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using System.IO;

namespace SolneTec.Modules
{
    /// <summary>
    /// Deze clas wordt gebruikt door de client identification module om de identificatiedocumenten voor een client op te slaan.
    /// </summary>
    public class ClientIdentificationModule
    {
        #region singleton

        /// <summary>
        /// A single shared instance; the private constructor blocks other instances.
        /// </summary>
        public readonly static ClientIdentificationModule Instance = new ClientIdentificationModule();

        private ClientIdentificationModule()
        {
        }

        #endregion

        #region methoden

        public string StoreFileInClientFolder(Guid clientId, string pathToFile)
        {
            string suggestedPath = SuggestFileName(clientId, pathToFile);
            // The client folder is created first, so the copy works the first time a document is
            // stored for a client.
            FolderManagement.CreateFolder(suggestedPath.TillLastDirectorySeperator());
            FolderManagement.CopyFile(pathToFile, suggestedPath);
            return suggestedPath;
        }

        public string SuggestFileName(Guid clientId, string pathToFile)
        {
            string clientPath = GetClientFolder(clientId);
            // The timestamp prefix keeps repeated uploads of the same file apart. The characters
            // of the combined name that are invalid in a file name are replaced.
            string newFileName = PathTools.ReplaceInvalidFileNameChars(DateTools.ToIso8601String(DateTime.Now) + "_" + Path.GetFileName(pathToFile));
            return FolderManagement.CombinePaths(clientPath, newFileName);
        }

        public string GetClientFolder(Guid clientId)
        {
            string basePath = GetBaseFolder();
            return FolderManagement.CombinePaths(basePath, clientId.ToString());
        }

        public string GetBaseFolder()
        {
            return Configuration.Instance.GetSettingAsFolder("ClientBaseFolder", "");
        }

        public bool BaseFolderIsSetAndExists()
        {
            string baseFolder = GetBaseFolder();
            return FolderManagement.FolderExists(baseFolder);
        }

        public string BaseFolderNotSetOrNotAvailableMessage()
        {
            string baseFolder = GetBaseFolder();
            string messageStart = "";
            if (string.IsNullOrWhiteSpace(baseFolder))
            {
                messageStart = I.T("Er is geen map ingesteld om identificatiedocumenten in op te slaan.");
            }
            else if (!FolderManagement.FolderExists(baseFolder))
            {
                messageStart = I.T("De ingestelde map '{0}' bestaat niet of is niet toegankelijk.", baseFolder);
            }
            // When the folder is set and exists, messageStart stays empty and the result begins
            // with a line break before the hint.
            return messageStart + Environment.NewLine + I.T("Controleer de ingestelde hoofdmap op instellingen pagina Relaties > Identificatie.");
        }
        
        #endregion
    }
}
