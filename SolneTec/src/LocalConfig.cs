/*
 * Loads and saves per-user settings in an XML file whose path comes from a current-user registry
 * value or, failing that, a default under local application data. Callers get the single shared
 * instance through Instance, may set ConfigFile, and then call Init. Init reads every element once
 * into a dictionary keyed by lowercase name, parses the log, mail-id and color entries, and tells
 * the DataCommandFactory which backend and connection string to use. WriteValue and DeleteValue
 * change the file and the dictionary together. The connection string setters go through them and
 * keep a builder from which ServerName, Database, UserId, Password and Port are read.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Crypto;
using Norlania.Library.DataTypes;
using Microsoft.Win32;
using MySql.Data.MySqlClient;

namespace SolneTec
{
  public class LocalConfig
  {
    /// <summary>
    /// Created lazily by Instance and shared by every caller.
    /// </summary>
    private static LocalConfig _instance;
    private const string _msSqlConnectionKey = "mssqlconnectionstring";
    private const string _mySqlConnectionKey = "mysqlconnectionstring";
    private const string _logKey = "log";
    private const string _outlookMailIdInUserPropertiesKey = "mailidinuserproperties";

    /// <summary>
    /// Every read and write goes to whatever path this holds at that moment; it is set in the
    /// constructor and can be replaced through ConfigFile.
    /// </summary>
    private string _configFile;

    private StringEncryption _stringEncryption = new StringEncryption();

    /// <summary>
    /// Maps lowercased element names to decrypted values. It stays null until Init runs, which is
    /// how Init and GetColor tell whether loading has happened.
    /// </summary>
    private IDictionary<string, string> _dictionary;
    /// <summary>
    /// Holds only keys ending in "color" whose values parsed, e.g. "backgroundcolor" mapped to a
    /// Color.
    /// </summary>
    private IDictionary<string, Color> _colors = new Dictionary<string, Color>();

    /// <summary>
    /// The builder's type, SQL Server or MySQL, decides which branch the ServerName, Database,
    /// UserId, Password and Port getters take; while it is null most of them return empty.
    /// </summary>
    private DbConnectionStringBuilder _connectionStringBuilder;

    private bool _log;
    private bool _mailIdAlsoInUserProperties;

    /// <summary>
    /// A non-empty registry value points the file elsewhere; a missing key or an empty value falls
    /// back to DefaultLocation.
    /// </summary>
    private LocalConfig() {
      using (var settingsKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Ixmemex")) {
        if (settingsKey != null) {
          string locationEntry = settingsKey.GetValue("ConfigLocation")?.ToString();
          if (!string.IsNullOrEmpty(locationEntry)) {
            _configFile = locationEntry;
            return;
          }
        }
      }

      _configFile = DefaultLocation;
    }

    public string AppDataFolder
    {
      get {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Norlania", "IxmemexClient");
      }
    }

    /// <summary>
    /// Create runs on every read and does nothing if the folder already exists. With no connection
    /// string, Database is empty, so the path is AppDataFolder itself.
    /// </summary>
    public string DatabaseSpecificFolder
    {
      get {
        var dirInfo = new DirectoryInfo(Path.Combine(AppDataFolder, Database));
        dirInfo.Create();
        return dirInfo.FullName;
      }
    }

    public string DefaultLocation
    {
      get {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Norlania", "IxmemexClient", "config.xml");
      }
    }

    public bool ConfigFileExists() {
      return File.Exists(_configFile);
    }

    /// <summary>
    /// Only the first call parses the file; later calls reuse the dictionary and only reapply the
    /// backend. With no file, the backend becomes NoBackend, logging is switched on, and the method
    /// returns before any connection string is set.
    /// </summary>
    public void Init(DataCommandFactory dataCommandFactory) {
      // Stays true unless a connection string element's raw text is rejected by IsEncrypted; if
      // both connection elements exist, the one read last decides.
      var normalPasword = true;
      if (_dictionary == null) {
        _dictionary = new Dictionary<string, string>();
        if (!ConfigFileExists()) {
          //
          // Geen config file, dan opstarten met Access database
          //
          dataCommandFactory.Backend = DataCommandFactory.DatabaseBackend.NoBackend;
          _log = true;
          return;
        }
        else {
          var xDoc = new XmlDocument();
          xDoc.Load(_configFile);
          foreach (XmlNode node in xDoc.DocumentElement.ChildNodes) {
            // Element names are lowercased, so keys in the file match whatever their case.
            if (!node.Name.Equals("#comment")) {
              var key = node.Name.ToLower();
              // Every value goes through Decrypt, including log entries that the Log setter stores
              // unencrypted.
              var value = _stringEncryption.Decrypt(node.InnerText.Trim());
              if (_msSqlConnectionKey.Equals(key) || _mySqlConnectionKey.Equals(key)) {
                normalPasword = _stringEncryption.IsEncrypted(node.InnerText.Trim());
              }

              // A duplicate keeps the first value and only warns; its log, color or mail-id
              // handling is not run again.
              if (_dictionary.ContainsKey(key)) {
                MessageBox.Show(Internationalization.I.T("Instelling/sleutel '{0}' komt dubbel voor in config.xml", key));
              } else {
                _dictionary.Add(key, value);
                if (_logKey.Equals(key)) {
                  // Convert.ToBoolean throws on anything other than true or false (in any case),
                  // and nothing here catches it.
                  ReadLog(value);
                }
                else if (key.EndsWith("color")) {
                  ReadColor(key, value);
                }
                else if (_outlookMailIdInUserPropertiesKey.Equals(key)) {
                  ReadMailIdInUserProperties(value);
                }
              }
            }
          }

        }
      }

      // SQL Server wins when both keys exist; setting the builder makes the getters below reflect
      // the loaded string.
      if (_dictionary.ContainsKey(_msSqlConnectionKey)) {
        string connectieString = _dictionary[_msSqlConnectionKey];
        dataCommandFactory.Backend = DataCommandFactory.DatabaseBackend.MicrosoftSQL;
        _connectionStringBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectieString);
        dataCommandFactory.SetMsSqlConnectionString(connectieString);

      }
      else if (_dictionary.ContainsKey(_mySqlConnectionKey)) {
        string connectieString = _dictionary[_mySqlConnectionKey];
        dataCommandFactory.Backend = DataCommandFactory.DatabaseBackend.MySQL;
        _connectionStringBuilder = new MySqlConnectionStringBuilder(connectieString);
        dataCommandFactory.SetMySqlConnectionString(connectieString);
      }
      else {
        dataCommandFactory.Backend = DataCommandFactory.DatabaseBackend.NoBackend;
      }

      // Only now is the backend known that UpdateConnectionString rewrites.
      if (!normalPasword) {
        // A string stored as plain text is rewritten through WriteValue, which encrypts by
        // default, so the file holds it encrypted afterwards.
        UpdateConnectionString();
      }
    }

    public bool Log
    {
      get { return _log; }
      // Stored unencrypted; if the file is read-only, only the in-memory flag changes.
      set {
        _log = value;
        WriteValue(_logKey, value.ToString(), false);
      }
    }

    /// <summary>
    /// An empty or whitespace value leaves the current flag unchanged.
    /// </summary>
    private void ReadLog(string value) {
      if (string.IsNullOrWhiteSpace(value)) {
        return;
      }
      _log = Convert.ToBoolean(value);
    }

    private void ReadMailIdInUserProperties(string value) {
      if (string.IsNullOrWhiteSpace(value)) {
        return;
      }
      _mailIdAlsoInUserProperties = Convert.ToBoolean(value);
    }

    /// <summary>
    /// A value starting with # is read as an HTML color, e.g. "#FF0000" gives red; anything else
    /// goes to Color.FromName. A parse failure is shown in a message box and the key is left out of
    /// _colors, so GetColor returns its default for it.
    /// </summary>
    private void ReadColor(string key, string value) {
      try {
        Color kleur;
        if (value.StartsWith("#")) {
          kleur = ColorTranslator.FromHtml(value);
        }
        else {
          kleur = Color.FromName(value);
        }

        if (_colors.ContainsKey(key)) {
          MessageBox.Show(Internationalization.I.T("Kleur '{0}' is dubbel gedefinieerd in config.xml", key));
        } else {
          _colors.Add(key, kleur);
        }
      } catch (Exception exception) {
        MessageBox.Show(Internationalization.I.T("Kan waarde '{0}' voor kleur '{1}' niet omzetten naar een kleur.", value, key)
          + Environment.NewLine + Internationalization.I.T("Foutmelding: {0}", exception.Message));
      }
    }

    /// <summary>
    /// Only the file path is resolved here, so Init must still run before any setting is available.
    /// </summary>
    public static LocalConfig Instance
    {
      get {
        if (_instance == null) {
          _instance = new LocalConfig();
        }
        return _instance;
      }
    }

    /// <summary>
    /// Follows the backend currently set on DataCommandFactory.Instance; NoBackend throws
    /// NotSupportedException.
    /// </summary>
    public string ConnectionString
    {
      get {
        switch (DataCommandFactory.Instance.Backend) {
          case DataCommandFactory.DatabaseBackend.MicrosoftSQL:
            return MsSqlConnectionString;
          case DataCommandFactory.DatabaseBackend.MySQL:
            return MySqlConnectionString;
          default:
            throw new NotSupportedException();
        }
      }
    }

    /// <summary>
    /// Returns the decrypted string, or empty when the key is absent. Init must have run first,
    /// since _dictionary is null before it.
    /// </summary>
    private string MsSqlConnectionString
    {
      get {
        if (_dictionary.TryGetValue(_msSqlConnectionKey, out string connectieString)) {
          return connectieString;
        }
        else {
          return string.Empty;
        }
      }
    }

    private string MySqlConnectionString
    {
      get {
        if (_dictionary.TryGetValue(_mySqlConnectionKey, out string connectieString)) {
          return connectieString;
        }
        else {
          return string.Empty;
        }
      }
    }

    /// <summary>
    /// A missing file counts as writable, so WriteValue can create it.
    /// </summary>
    public bool IsConfigFileReadOnly() {
      var fileInfo = new FileInfo(_configFile);

      return fileInfo.Exists && fileInfo.IsReadOnly;
    }

    /// <summary>
    /// The builder is replaced before the file is touched, so the getters change even when the file
    /// is read-only. Removing the MySQL key leaves a single connection key in the file.
    /// </summary>
    public void SetConnectionString(string serverName, string databaseName, bool trustedConnection, string userName, string password) {
      var connectionString = DataCommandFactoryBase.CreateMsSqlConnectionString(serverName, databaseName, trustedConnection, userName, password);
      _connectionStringBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
      DeleteValue(_mySqlConnectionKey);
      WriteValue(_msSqlConnectionKey, connectionString);
    }

    public void SetMySqlConnectionString(string serverName, string databaseName, uint port, string userName, string password) {
      var connectionString = DataCommandFactoryBase.CreateMySqlConnectionString(serverName, databaseName, port, userName, password);
      _connectionStringBuilder = new MySqlConnectionStringBuilder(connectionString);
      DeleteValue(_msSqlConnectionKey);
      WriteValue(_mySqlConnectionKey, connectionString);
    }

    /// <summary>
    /// Saves the active backend's string again, encrypted. The value is captured before DeleteValue
    /// drops it from the dictionary; with NoBackend nothing happens.
    /// </summary>
    public void UpdateConnectionString() {
      var connectionString = string.Empty;
      switch (DataCommandFactory.Instance.Backend) {
        case DataCommandFactory.DatabaseBackend.MicrosoftSQL:
          connectionString = MsSqlConnectionString;
          DeleteValue(_msSqlConnectionKey);
          WriteValue(_msSqlConnectionKey, connectionString);
          break;
        case DataCommandFactory.DatabaseBackend.MySQL:
          connectionString = MySqlConnectionString;
          DeleteValue(_mySqlConnectionKey);
          WriteValue(_mySqlConnectionKey, connectionString);
          break;
      }
    }

    /// <summary>
    /// Stored and parsed as MySQL, so the next Init selects the MySQL backend.
    /// </summary>
    public void SetIxmemexCloudDatabaseConnectionString(string userName, string password) {
      var connectionString = DataCommandFactoryBase.CreateIxmemexCloudDatabaseConnectionString(userName, password);
      _connectionStringBuilder = new MySqlConnectionStringBuilder(connectionString);
      DeleteValue(_msSqlConnectionKey);
      WriteValue(_mySqlConnectionKey, connectionString);
    }

    /// <summary>
    /// Returns without touching the dictionary when the file is missing or read-only. Otherwise it
    /// removes every matching element, saves only if something was removed, and drops the key from
    /// the dictionary.
    /// </summary>
    public void DeleteValue(string key) {
      if (!File.Exists(_configFile) || IsConfigFileReadOnly()) {
        return;
      }

      var xDoc = new XmlDocument();
      xDoc.Load(_configFile);

      var rootNode = xDoc.DocumentElement;
      // Like Init and WriteValue, the key matches element names whatever their case; every
      // match is removed.
      var nodes = rootNode?.SelectNodesCaseInsensitive(key);
      if (nodes != null && nodes.Count > 0) {
        foreach (XmlNode node in nodes) {
          rootNode.RemoveChild(node);
        }
        xDoc.Save(_configFile);
      }

      _dictionary.Remove(key);
    }

    /// <summary>
    /// Any existing elements for the key are removed before one new element is appended, so the
    /// file keeps one entry per key. A read-only file makes the call do nothing, in memory too. The
    /// dictionary gets the unencrypted value, matching what Init stores after Decrypt.
    /// </summary>
    public void WriteValue(string key, string value, bool encryptValue = true) {
      if (IsConfigFileReadOnly()) {
        return;
      }

      var xmlDocument = new XmlDocument();
      XmlElement rootNode = null;
      if (File.Exists(_configFile)) {
        xmlDocument.Load(_configFile);
        rootNode = xmlDocument.DocumentElement;

        foreach (XmlNode node in rootNode.SelectNodesCaseInsensitive(key)) {
          rootNode.RemoveChild(node);
        }
      }
      else {
        // A new file needs its folder, e.g. the default folder under local application data on
        // first run.
        var directory = Path.GetDirectoryName(_configFile);
        if (!string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory)) {
          Directory.CreateDirectory(directory);
        }

        rootNode = xmlDocument.CreateElement("AppConfig");
        xmlDocument.AppendChild(rootNode);
      }

      var storedValue = encryptValue ? _stringEncryption.Encrypt(value) : value;
      // CDATA keeps characters such as < or & in the stored text from being read as markup.
      var cDataSection = xmlDocument.CreateCDataSection(storedValue);
      var keyElement = xmlDocument.CreateElement(key);
      keyElement.AppendChild(cDataSection);
      rootNode.AppendChild(keyElement);

      xmlDocument.Save(_configFile);
      _dictionary[key] = value;
    }

    public string ServerName
    {
      get {
        if (_connectionStringBuilder == null) {
          return string.Empty;
        }

        // SQL Server exposes the host as DataSource and MySQL as Server.
        if (_connectionStringBuilder is System.Data.SqlClient.SqlConnectionStringBuilder) {
          return ((System.Data.SqlClient.SqlConnectionStringBuilder)_connectionStringBuilder).DataSource;
        }
        else if (_connectionStringBuilder is MySqlConnectionStringBuilder) {
          return ((MySqlConnectionStringBuilder)_connectionStringBuilder).Server;
        }
        else {
          return string.Empty;
        }
      }
    }

    /// <summary>
    /// The comparison with DataCommandFactory's server constant is ordinal and case-sensitive.
    /// </summary>
    public bool UseIxmemexCloudDatabase {
      get {
        return (DataCommandFactory.IxmemexCloudDatabaseServer.Equals(ServerName));
      }
    }

    public string Database
    {
      get {
        if (_connectionStringBuilder == null) {
          return string.Empty;
        }

        if (_connectionStringBuilder is System.Data.SqlClient.SqlConnectionStringBuilder) {
          return ((System.Data.SqlClient.SqlConnectionStringBuilder)_connectionStringBuilder).InitialCatalog;
        }
        else if (_connectionStringBuilder is MySqlConnectionStringBuilder) {
          return ((MySqlConnectionStringBuilder)_connectionStringBuilder).Database;
        }
        else {
          return string.Empty;
        }
      }
    }

    public string UserId
    {
      get {
        if (_connectionStringBuilder == null) {
          return string.Empty;
        }

        if (_connectionStringBuilder is System.Data.SqlClient.SqlConnectionStringBuilder) {
          return ((System.Data.SqlClient.SqlConnectionStringBuilder)_connectionStringBuilder).UserID;
        }
        else if (_connectionStringBuilder is MySqlConnectionStringBuilder) {
          return ((MySqlConnectionStringBuilder)_connectionStringBuilder).UserID;
        }
        else {
          return string.Empty;
        }
      }
    }

    public string Password
    {
      get {
        if (_connectionStringBuilder == null) {
          return string.Empty;
        }

        if (_connectionStringBuilder is System.Data.SqlClient.SqlConnectionStringBuilder) {
          return ((System.Data.SqlClient.SqlConnectionStringBuilder)_connectionStringBuilder).Password;
        }
        else if (_connectionStringBuilder is MySqlConnectionStringBuilder) {
          return ((MySqlConnectionStringBuilder)_connectionStringBuilder).Password;
        }
        else {
          return string.Empty;
        }
      }
    }

    /// <summary>
    /// Any builder that is not for SQL Server counts as trusted, a null builder included. For SQL
    /// Server the IntegratedSecurity flag decides.
    /// </summary>
    public bool IsTrustedConnection
    {
      get {
        return !(_connectionStringBuilder is System.Data.SqlClient.SqlConnectionStringBuilder)
         || ((System.Data.SqlClient.SqlConnectionStringBuilder)_connectionStringBuilder).IntegratedSecurity;
      }
    }

    /// <summary>
    /// Returns 0 when the builder is null or for SQL Server.
    /// </summary>
    public uint Port
    {
      get {
        if (_connectionStringBuilder is MySqlConnectionStringBuilder) {
          return ((MySqlConnectionStringBuilder)_connectionStringBuilder).Port;
        }
        else {
          return 0;
        }
      }
    }

    /// <summary>
    /// Changing this after Init does not reload the dictionary; later writes and deletes go to the
    /// new path.
    /// </summary>
    public string ConfigFile
    {
      get => _configFile;
      set => _configFile = value;
    }

    /// <summary>
    /// Returns defaultValue before Init. The name is lowercased to match how Init stored color
    /// keys, e.g. "BackgroundColor" finds "backgroundcolor".
    /// </summary>
    public Color GetColor(string name, Color defaultValue) {
      if (_dictionary == null) {
        return defaultValue;
      }

      var lowerName = name.ToLower();
      if (_colors.ContainsKey(lowerName)) {
        return _colors[lowerName];
      }
      else {
        return defaultValue;
      }
    }

    /// <summary>
    /// Needs both UseIxmemexCloudDatabase and an exact, case-sensitive match on the database name.
    /// </summary>
    public bool IsInternalIxmemexBvDatabase
    {
      get {
        return UseIxmemexCloudDatabase && Database == "IxmemexBV";
      }
    }
  }
}
