/*
 * Holds fixed number-pattern tokens, registry names and two tables of court records, and turns
 * each table into a lazily built dictionary of client entities. First-instance courts use the
 * four-argument Court constructor and are keyed by name. Appellate courts use the six-argument
 * constructor and are keyed by their appellate key. IsCourt matches a client against both
 * dictionaries by Id. GlobalVariables is one lazily created shared instance that carries a debug
 * flag and the parsed command-line arguments. It also hands out an Outlook application, preferring
 * a running instance over one it starts and caches itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SolneTec
{
    public static class GlobalConstants
    {
        /// <summary>
        /// Tokens are grouped by the variable they name, with numbered alternative spellings in
        /// each group; the two-digit year tokens are prefixes of the four-digit ones.
        /// </summary>
        public const string NumberPatternVariableYearTwoDigits1 = "YY";
        public const string NumberPatternVariableYearTwoDigits2 = "JJ";
        public const string NumberPatternVariableYearFourDigits1 = "YYYY";
        public const string NumberPatternVariableYearFourDigits2 = "JJJJ";
        public const string NumberPatternVariableMonth1 = "MM";
        public const string NumberPatternVariableQuarter1 = "Q";
        public const string NumberPatternVariableQuarter2 = "K";
        public const string NumberPatternVariableDay1 = "DD";
        public const string NumberPatternVariableWeek1 = "WW";
        public const string NumberPatternVariableCompany1 = "COM";
        public const string NumberPatternVariableCompany2 = "OND";
        public const string NumberPatternVariableCompany3 = "ONDERNEMING";
        public const string NumberPatternVariableCompany4 = "COMPANY";
        public const string NumberPatternVariableLawyer1 = "ADV";
        public const string NumberPatternVariableLawyer2 = "LAW";
        public const string NumberPatternVariableLawyer3 = "ADVOCAAT";
        public const string NumberPatternVariableLawyer4 = "LAWYER";
        public const string NumberPatternVariableCategory1 = "CAT";
        public const string NumberPatternVariableCategory2 = "CATEGORIE";
        public const string NumberPatternVariableCategory3 = "CATEGORY";
        /// <summary>
        /// Built from the two-digit year tokens, so these stay in step with them: they evaluate to
        /// "YY-" and "JJ-".
        /// </summary>
        public const string NumberPatternVariableRelativeYear1 = NumberPatternVariableYearTwoDigits1 + "-";
        public const string NumberPatternVariableRelativeYear2 = NumberPatternVariableYearTwoDigits2 + "-";

        /// <summary>
        /// Verbatim string, so this is a registry subkey path with a single backslash; the next
        /// constant is the value name read under it.
        /// </summary>
        public const string IxmemexRegistryKey = @"SOFTWARE\Ixmemex";
        public const string PathConfigXmlRegisterValueName = "ConfigLocation";

        #region ====== CLIENTS FOR COURT PREDEFINED CONSTANTS =======


        /// <summary>
        /// Each entry uses the four-argument constructor, so its Address becomes "Rechtbank " plus
        /// the name and its AppellateKey is empty. FillDictionary therefore keys these by Name,
        /// which must be unique.
        /// </summary>
        public static readonly Court[] Courts = new Court[]
        { 
            new Court("Noord-Holland", "Postbus 1621", "2003 BR", @"HAARLEM"),
            new Court("Amsterdam", "Postbus 84500", "1080 BN", @"AMSTERDAM"),
            new Court("Den Haag", "Postbus 20302", "2500 EH", @"DEN HAAG"),
            new Court("Limburg", "Postbus 1988", "6201 BZ", @"MAASTRICHT"),
            new Court("Midden-Nederland", "Postbus 16005", "3500 DA", @"UTRECHT"),
            new Court("Noord-Nederland", "Postbus 781", "9700 AT", @"GRONINGEN"),
            new Court("Oost-Brabant", "Postbus 70584", "5201 CZ", @"'s-HERTOGENBOSCH"),
            new Court("Overijssel", "Postbus 10067", "8000 GB", @"ZWOLLE"),
            new Court("Gelderland", "Postbus 9030", "6800 EM", @"ARNHEM"),
            new Court("Rotterdam", "Postbus 50950", "3007 BL", @"ROTTERDAM"),
            new Court("Zeeland-West-Brabant", "Postbus 90110", "4800 RA", @"BREDA")
        };

        /// <summary>
        /// Each entry uses the six-argument constructor, so Address gets the "Gerechtshof " prefix.
        /// The last argument becomes the dictionary key and joins the names of first-instance
        /// courts from Courts with underscores, e.g. "Den Haag_Rotterdam".
        /// </summary>
        public static readonly Court[] AppellateCourts = new Court[]
        {
            new Court("Amsterdam", "Amsterdam", "Postbus 1312", "1000 BH", @"AMSTERDAM", "Noord-Holland_Amsterdam"),
            new Court("Arnhem", "Arnhem-Leeuwarden, Locatie Arnhem", "Postbus 9030", "6800 EM", @"ARNHEM", "Midden-Nederland_Gelderland_Overijssel"),
            new Court("Den Haag", "'s-Gravenhage", "Postbus 20302", "2500 EH", @"DEN HAAG", "Den Haag_Rotterdam"),
            new Court("'s-Hertogenbosch", "'s-Hertogenbosch", "Postbus 70583", "5201 CZ", @"'s-HERTOGENBOSCH", "Zeeland-West-Brabant_Oost-Brabant_Limburg"),
            new Court("Leeuwarden", "Arnhem-Leeuwarden, Locatie Leeuwarden", "Postbus 1704", "8901 CA", @"LEEUWARDEN", "Midden-Nederland_Noord-Nederland")
        };

        /// <summary>
        /// Decimal division gives exact values: 995/1000 = 0.995 and 5/1000 = 0.005, which add up
        /// to 1.
        /// </summary>
        public static readonly decimal PERCENTAGE_995 = 995M / 1000;
        public static readonly decimal PERCENTAGE_005 = 5M / 1000;

        /// <summary>
        /// Stays null until CourtsClientsDictionary is first read; from then on it holds the same
        /// dictionary.
        /// </summary>
        private static Dictionary<string, BusinessLayer.Entities.Client> _courtsClients;
        public static Dictionary<string, BusinessLayer.Entities.Client> CourtsClientsDictionary
        {
            get
            {
                // The field is passed by ref so the first read can assign it; on later reads it is
                // non-null and FillDictionary does nothing. Company names come out as, e.g.,
                // "Rechtbank Amsterdam".
                FillDictionary(ref _courtsClients, Courts, "Rechtbank");
                return _courtsClients;
            }
        }

        private static Dictionary<string, BusinessLayer.Entities.Client> _appellateCourtsClients;
        public static Dictionary<string, BusinessLayer.Entities.Client> AppellateCourtsClientsDictionary
        {
            get
            {
                // Company names come out as, e.g., "Gerechtshof Arnhem", keyed by
                // "Midden-Nederland_Gelderland_Overijssel".
                FillDictionary(ref _appellateCourtsClients, AppellateCourts, "Gerechtshof");
                return _appellateCourtsClients;
            }
        }

        /// <summary>
        /// Returns false for null or for an empty Id without building anything. Otherwise it reads
        /// both properties, which builds the dictionaries if needed, and scans first-instance
        /// courts before appellate ones for an equal Id.
        /// </summary>
        public static bool IsCourt(BusinessLayer.Entities.Client client)
        {
            if (client == null || client.Id == Guid.Empty)
            {
                return false;
            }

            foreach (SolneTec.BusinessLayer.Entities.Client courtClient in CourtsClientsDictionary.Values)
            {
                if (client.Id == courtClient.Id)
                {
                    return true;
                }
            }

            foreach (SolneTec.BusinessLayer.Entities.Client courtClient in AppellateCourtsClientsDictionary.Values)
            {
                if (client.Id == courtClient.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Acts only while the dictionary is null. It creates one new Client per court, copying
        /// Address into AddressHead and the PO box into StreetName; Address already carries the
        /// court-type prefix.
        /// </summary>
        private static void FillDictionary(ref Dictionary<string, BusinessLayer.Entities.Client> dictionary, Court[] courts, string companyPrefix)
        {
            if (dictionary == null)
            {
                // The new dictionary is assigned to the caller's field before filling. If Add
                // throws on a duplicate key, later reads therefore get the partly filled
                // dictionary and are never refilled.
                dictionary = new Dictionary<string, BusinessLayer.Entities.Client>();

                foreach (Court court in courts)
                {
                    BusinessLayer.Entities.Client client = new BusinessLayer.Entities.Client();
                    client.CompanyName = $"{companyPrefix} {court.Name}";
                    client.AddressHead = court.Address;
                    client.StreetName = court.POBox;
                    client.PostalCode = court.PostalCode;
                    client.City = court.City;

                    // An empty or null AppellateKey falls back to Name. For example,
                    // Court("Amsterdam", …) is keyed "Amsterdam" here, while the appellate
                    // Amsterdam court is keyed "Noord-Holland_Amsterdam".
                    dictionary.Add(string.IsNullOrEmpty(court.AppellateKey) ? court.Name : court.AppellateKey, client);
                }
            }
        }

        #endregion ====== CLIENTS FOR COURT PREDEFINED CONSTANTS =======
    }

    /// <summary>
    /// One shared instance, reachable only through Instance because the constructor is private.
    /// </summary>
    public class GlobalVariables
    {
        private static GlobalVariables _instance;

        public bool Debug;

        public SolneTec.CommandLineArguments.IxmemexClientCommandLineArguments CommandLineArguments;

        /// <summary>
        /// Creates the instance on first access and returns that same object afterwards.
        /// </summary>
        public static GlobalVariables Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GlobalVariables();
                }
                return _instance;
            }
        }

        private GlobalVariables()
        {
            Debug = false;
        }

        /// <summary>
        /// Het pad van waar de applicatie staat
        /// </summary>
        public static string AppPath
        {
            get
            {
                // GetExecutingAssembly is the assembly containing this code, so this is that
                // assembly's folder and not necessarily the launching executable's folder.
                return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// De versie van deze applicatie
        /// </summary>
        public static Version AppVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        /// <summary>
        /// Evaluated on every read. A running Outlook wins, so successive reads can return
        /// different objects depending on whether Outlook is open.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Application OutlookApplication
        {
            get
            {
                Microsoft.Office.Interop.Outlook.Application active = GetActiveOutlook();
                if (active != null)
                {
                    return active;
                }

                return GetBackgroundOutlook();
            }
        }
        
        /// <summary>
        /// An instance this class started itself; it is reused across reads until it stops
        /// responding.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Application _backgroundOutlook;

        /// <summary>
        /// The read of Version below serves only as a liveness probe. NoOptimization keeps the JIT
        /// from optimizing this method, so the probe stays in place although its result is unused.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        private Microsoft.Office.Interop.Outlook.Application GetBackgroundOutlook()
        {
            if (_backgroundOutlook == null)
            {
                _backgroundOutlook = new Microsoft.Office.Interop.Outlook.Application();
            }

            try
            {
                // If the process behind the cached COM object has gone away, this call throws
                // COMException and a fresh instance replaces it. Other exception types propagate
                // to the caller.
                string version = _backgroundOutlook.Version;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                _backgroundOutlook = new Microsoft.Office.Interop.Outlook.Application();
            }

            return _backgroundOutlook;
        }

        private Microsoft.Office.Interop.Outlook.Application GetActiveOutlook()
        {
            Microsoft.Office.Interop.Outlook.Application result;
            try
            {
                // GetActiveObject looks up a running instance by ProgID and throws when none is
                // registered. The catch turns that, or any other failure, into null, and "as" also
                // gives null for an unexpected type.
                result = (System.Runtime.InteropServices.Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application);
            }
            catch
            {
                result = null;
            }

            return result;
        }
    }

    /// <summary>
    /// Immutable value type. The constructor used decides the address prefix and whether
    /// AppellateKey is set; a default Court has all fields null.
    /// </summary>
    public struct Court
    {
        private string _name;
        private string _address;
        private string _poBox;
        private string _postalCode;
        private string _city;
        private string _appellateKey;

        /// <summary>
        /// For example, Court("Amsterdam", …) gets Address "Rechtbank Amsterdam" and an empty
        /// AppellateKey, which makes FillDictionary key it by name.
        /// </summary>
        public Court(string name, string poBox, string postalCode, string city)
        {
            _name = name;
            _address = $"Rechtbank {name}";
            _poBox = poBox;
            _postalCode = postalCode;
            _city = city;
            _appellateKey = string.Empty;
        }

        /// <summary>
        /// Here the address differs from the name. For example, name "Den Haag" with address
        /// "'s-Gravenhage" gives Address "Gerechtshof 's-Gravenhage".
        /// </summary>
        public Court(string name, string address, string poBox, string postalCode, string city, string appellateKey)
        {
            _name = name;
            _address = $"Gerechtshof {address}";
            _poBox = poBox;
            _postalCode = postalCode;
            _city = city;
            _appellateKey = appellateKey;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Address
        {
            get { return _address; }
        }

        public string POBox
        {
            get { return _poBox; }
        }

        public string PostalCode
        {
            get { return _postalCode; }
        }

        public string City
        {
            get { return _city; }
        }

        public string AppellateKey
        {
            get { return _appellateKey; }
        }
    }
}
