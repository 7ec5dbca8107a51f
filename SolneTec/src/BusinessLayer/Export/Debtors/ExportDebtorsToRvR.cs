/*
 * Builds an XML file for the one client behind _clientRelationship and saves it as UTF-8. The root
 * AanvraagToevoeging points to a schema file through xsi:noNamespaceSchemaLocation. It holds one
 * element whose name comes from the law area, containing client, postadres and, when found,
 * telefoonnummer and mobiele_telefoon. A failed save is caught, not rethrown, so callers must read
 * ErrorMessage after CreateExportFile to learn whether the file was written.
 */
using System;
using System.Xml;
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;
using Norlania.DataAccess;
using System.IO;
using Norlania.Library.Converters;
using Internationalization;

namespace SolneTec.BusinessLayer.Export.Debtors
{
  public class ExportDebtorsToRvR : ExportToAccountingSystem
  {
    /// <summary>
    /// Stays null after a successful save and holds a translated message after a failed one.
    /// </summary>
    public string ErrorMessage;

    private IClientRelationship _clientRelationship;
    private DatabaseLayer.Enumerations.LegalAidLawArea _legalAidLawArea;

    public ExportDebtorsToRvR(IClientRelationship clientRelationship, DatabaseLayer.Enumerations.LegalAidLawArea legalAidLawArea)
    {
      _clientRelationship = clientRelationship;
      _legalAidLawArea = legalAidLawArea;
    }

    public override void CreateExportFile()
    {
      // Cleared first so that a message from an earlier failed run on this instance does not
      // linger after a successful one.
      ErrorMessage = null;
      XmlDocument doc = CreateEmptyXmlDocumentWithDeclaration();

      XmlElement root = CreateRootElement(doc);

      XmlElement aanvraagToevoeging = CreateAanvraagToevoegingElement(doc);
      aanvraagToevoeging.AppendChild(CreateClientElement(doc));
      aanvraagToevoeging.AppendChild(CreatePostAddressElement(doc));
      XmlElement phoneNumber = CreatePhoneNumber(doc);
      // Phone and mobile elements are optional, and their helpers return null when no usable
      // number exists.
      if (phoneNumber != null)
        aanvraagToevoeging.AppendChild(phoneNumber);
      XmlElement mobilePhoneNumber = CreateMobilePhoneNumber(doc);
      if (mobilePhoneNumber != null)
        aanvraagToevoeging.AppendChild(mobilePhoneNumber);

      root.AppendChild(aanvraagToevoeging);
      doc.AppendChild(root);

      // The directory is only used to word the error messages.
      string directory = System.IO.Path.GetDirectoryName(_fileName);

      try
      {
        doc.SaveAsUtf8(_fileName);
      }
      catch (Exception saveException)
      {
        // Directory-specific messages are given only when the path has a directory part.
        // DirectoryNotFoundException derives from IOException, so it must be tested first or it
        // would get the rights message.
        if (!string.IsNullOrEmpty(directory))
        {
          if (saveException is DirectoryNotFoundException)
            ErrorMessage = I.T("Map '{0}' bestaat niet. Kies een andere map of maak deze map aan.", directory);
          else if (saveException is UnauthorizedAccessException || saveException is IOException)
            ErrorMessage = I.T("U heeft geen rechten om een bestand op te slaan in map '{0}'. Kies een andere map.", directory);
        }

        // Any other exception, or a path without a directory, gets a general message followed by
        // the exception's own text.
        if (ErrorMessage == null)
          ErrorMessage = I.T("Kan bestand niet opslaan.") + Environment.NewLine + saveException.Message;
      }
    }

    private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
    {
      XmlDocument doc = new XmlDocument();
      XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);
      mgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
      return doc;
    }
    
    private XmlElement CreateRootElement(XmlDocument doc)
    {
      // The attribute is created in the XML Schema instance namespace with the xsi prefix, which
      // declares that namespace on the root when the document is saved.
      XmlAttribute locationAttrib = doc.CreateAttribute("xsi", "noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
      locationAttrib.Value = @"XMLimport_MijnRvR.xsd";
      XmlElement root = doc.CreateElement("AanvraagToevoeging");
      root.SetAttributeNode(locationAttrib);
      return root;
    }

    private XmlElement CreateAanvraagToevoegingElement(XmlDocument doc)
    {  
      // The element name depends on the law area passed to the constructor or set through
      // LegalAidLawArea, so each area gives a differently named child of the root.
      return doc.CreateElement(_legalAidLawArea.MijnRvRXmlRoot);
    }

    private XmlElement CreateClientElement(XmlDocument doc)
    {
      XmlElement clientElement = doc.CreateElement("client");
      // A client who is neither male nor female gets no geslacht element.
      if (Client.IsMale)
        clientElement.AppendTextChild("geslacht", "Man");
      if (Client.IsFemale)
        clientElement.AppendTextChild("geslacht", "Vrouw");
      // An unknown birth date is left out. Known dates use ISO form, for example "1980-07-15".
      if (!NorlaniaTypeConverter.IsDateUnknown(Client.BirthDate))
        clientElement.AppendTextChild("geboortedatum", Client.BirthDate.ToString("yyyy-MM-dd"));
      clientElement.AppendTextChildIfNotEmpty("burgerservicenummer", Client.GetValidBsn());
      // Surname, initials and prefix are capped at 35, 10 and 7, and initials lose dots and other
      // non-alphanumeric characters first.
      clientElement.AppendTextChildIfNotEmpty("achternaam", StringTools.CutStringOnMaxLength(Client.Surname, 35));
      clientElement.AppendTextChildIfNotEmpty("voorletters", StringTools.CutStringOnMaxLength(StringTools.StripAllNonAlphanumericChars(Client.Initials), 10));
      clientElement.AppendTextChildIfNotEmpty("voorvoegsel", StringTools.CutStringOnMaxLength(Client.LastNamePrefix, 7));
      clientElement.AppendTextChildIfNotEmpty("vreemdelingennummer", Client.GetValidAlienNumber());
      return clientElement;
    }

    private XmlElement CreatePostAddressElement(XmlDocument doc)
    {
      XmlElement postadresElement = doc.CreateElement("postadres");
      postadresElement.AppendTextChild("landcode", Client.CountryClass.Code);
      // The country code is always written. The postal code loses spaces and punctuation and is
      // cut to 6, so "1234 AB" gives "1234AB".
      postadresElement.AppendTextChild("postcode", StringTools.CutStringOnMaxLength(StringTools.StripAllSpaces(StringTools.StripAllNonAlphanumericChars(Client.PostalCode)), 6));
      postadresElement.AppendTextChildIfNotEmpty("huisnummer", StringTools.CutStringOnMaxLength(Client.HouseNumberWithoutSuffix, 5));
      postadresElement.AppendTextChildIfNotEmpty("huisnummer_toev", StringTools.CutStringOnMaxLength(StringTools.StripAllNonAlphanumericChars(Client.HouseNumberSuffix), 6));

      // Street and city are added only outside NL, where postal code and house number alone
      // identify the address. The comparison is case-sensitive, so a code of "nl" is treated as
      // foreign.
      if (!Client.CountryClass.Code.Equals("NL"))
      {
        postadresElement.AppendTextChildIfNotEmpty("straat", StringTools.CutStringOnMaxLength(Client.StreetName, 25));
        postadresElement.AppendTextChildIfNotEmpty("woonplaats", StringTools.CutStringOnMaxLength(Client.City, 25));
      }

      return postadresElement;
    }

    /// <summary>
    /// Returns first phone number of client or NULL if not found
    /// </summary>
    private XmlElement CreatePhoneNumber(XmlDocument doc)
    {
      // Create phone element with NL phone number if possible
      foreach (string phoneRaw in Client.GetPhoneNumbers())
      {
        if (!string.IsNullOrEmpty(phoneRaw))
        {
          string phone = PreparePhoneString(phoneRaw);
          // The first number that yields exactly 10 digits wins. Later numbers are ignored, and a
          // list with no such number gives null.
          if (phone.Length == 10)
            return doc.CreateXmlTextElement("telefoonnummer", phone);
        }
      }

      return null;
    }

    /// <summary>
    /// Returns first mobile phone number of client or NULL if not found
    /// </summary>
    private XmlElement CreateMobilePhoneNumber(XmlDocument doc)
    {
      // Create mobile phone element with NL phone number if possible
      foreach (string mobilePhoneRaw in Client.GetMobileNumbers())
      {
        if (!string.IsNullOrEmpty(mobilePhoneRaw))
        {
          string mobilePhone = PreparePhoneString(mobilePhoneRaw);
          // The same 10-digit rule as for phone numbers applies, using the client's mobile number
          // list instead.
          if (mobilePhone.Length == 10)
            return doc.CreateXmlTextElement("mobiele_telefoon", mobilePhone);
        }
      }

      return null;
    }

    /// <summary>
    /// Turns "+31" numbers into the domestic form, so "+31 6 12345678" gives "612345678" and then
    /// "0612345678". Other numbers only lose non-digits, so "020-1234567" gives "0201234567". A
    /// "0031..." number keeps all its digits and so fails the 10-digit check of the callers.
    /// </summary>
    private string PreparePhoneString(string phone)
    {
      string preparedPhone;
      if (phone.StartsWith("+31"))
      {
        preparedPhone = StringTools.StripAllNonDigits(phone.Replace("+31", string.Empty));
        if (!preparedPhone.StartsWith("0"))
          preparedPhone = "0" + preparedPhone;        
      }
      else
        preparedPhone = StringTools.StripAllNonDigits(phone);

      return preparedPhone;
    }

    public IClientRelationship ClientRelationship
    {
      get { return _clientRelationship; }
      set { _clientRelationship = value; }
    }

    /// <summary>
    /// Always read through the current relationship, so assigning ClientRelationship changes which
    /// client the next export writes.
    /// </summary>
    public Client Client
    {
      get { return _clientRelationship.Client; }
    }

    public DatabaseLayer.Enumerations.LegalAidLawArea LegalAidLawArea
    {
      get { return _legalAidLawArea; }
      set { _legalAidLawArea = value; }
    }
  }
}
