/*
 * Writes a single vCard 2.1 text file for one client, or for one of its contact people when a
 * contact person is given. CreateExportFile writes the BEGIN and VERSION lines, picks one of the
 * two Prepare methods depending on whether the contact person is null, closes with END, and saves
 * with the StreamWriter default encoding. Unlike the other debtor exports, it reads no client
 * list: the client passed to the constructor is the only source, and it still supplies the
 * organisation and addresses on a contact person's card.
 */
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using System.IO;
using System.Text;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    /// <summary>
    /// http://www.imc.org/pdi/vcard-21.txt
    /// </summary>
    public class ExportDebtorsToVCard : ExportToAccountingSystem
    {
        private Client _client;
        private ContactPerson _contactPerson;

        /// <summary>
        /// contactPerson may be null, which selects the client card; client must be set in both
        /// cases because both paths read it.
        /// </summary>
        public ExportDebtorsToVCard(Client client, ContactPerson contactPerson)
        {
            _client = client;
            _contactPerson = contactPerson;
        }

        public override void CreateExportFile()
        {
            var text = new StringBuilder();
            text.AppendLine("BEGIN:VCARD");
            text.AppendLine("VERSION:2.1");
            if (_contactPerson != null)
            {
                PrepareVCardForContactPerson(text);
            }
            else
            {
                PrepareVCardForClient(text);
            }
            text.AppendLine("END:VCARD");
            using (var file = new StreamWriter(_fileName))
            {
                file.Write(text.ToString());
            }
        }

        /// <summary>
        /// Depends on the client, not the contact person, so a contact person of a company gets
        /// TYPE=WORK phone and address entries.
        /// </summary>
        private string WorkOrHome
        {
            get
            {
                bool company = _client.IsCompany;
                if (company)
                {
                    return "TYPE=WORK";
                }
                return "TYPE=HOME";
            }
        }

        private void PrepareVCardForClient(StringBuilder sb)
        {
            sb.AppendLine(string.Format("N:{0};{1}", _client.LastName.SafeVcardString(), _client.CallName.SafeVcardString()));
            sb.AppendLine(string.Format("FN:{0}", _client.FullName.SafeVcardString()));
            sb.AppendLine(string.Format("ORG:{0}", _client.CompanyName.SafeVcardString()));
            sb.AppendLine(string.Format("TEL;{0};VOICE:{1}", WorkOrHome, _client.GetFirstPhoneNumber().SafeVcardString()));
            sb.AppendLine(string.Format("TEL;CELL;VOICE:{0}", _client.GetFirstMobileNumber().SafeVcardString()));
            // Address parts follow the vCard order of post box, extended address, street, city,
            // region, postal code and country, so street fills {2}, city {3}, region stays empty,
            // postal code is {1} and country {4}; only this main address carries PREF.
            sb.AppendLine(string.Format("ADR;{0},PREF:;;{2};{3};;{1};{4}", WorkOrHome, _client.PostalCode, _client.StreetName + " " + _client.HouseNumber, _client.City, _client.CountryClass.Short));
            foreach (var extraAddres in _client.GetAllExtraAddress())
            {
                sb.AppendLine(string.Format("ADR;{0}:;;{2};{3};;{1};{4}", WorkOrHome, extraAddres.PostalCode, extraAddres.StreetName + " " + extraAddres.HouseNumber, extraAddres.City, extraAddres.Country));
            }

            bool firstAddress = true;
            // The first email address gets PREF and later ones do not, so the order returned by
            // GetEmailAddresses decides which address is preferred.
            foreach (var addres in _client.GetEmailAddresses())
            {
                sb.AppendLine(string.Format("EMAIL;{0}INTERNET:{1}", firstAddress ? "PREF;" : string.Empty, addres.SafeVcardString()));
                firstAddress = false;
            }
            // BDAY is written only when the birth date is not the unknown value; the contact
            // person card never includes one.
            if (!NorlaniaTypeConverter.IsDateUnknown(_client.BirthDate))
            {
                sb.AppendLine(string.Format("BDAY:{0}", _client.BirthDate.ToIso8601String()));
            }
            // Only male and female produce a GENDER line; non-binary and unknown gender write
            // none.
            if (_client.IsMale)
            {
                sb.AppendLine("GENDER:M");
            }
            if (_client.IsFemale)
            {
                sb.AppendLine("GENDER:F");
            }
        }

        private void PrepareVCardForContactPerson(StringBuilder sb)
        {
            sb.AppendLine(string.Format("N:{0};{1}", _contactPerson.LastName.SafeVcardString(), _contactPerson.FirstName.SafeVcardString()));
            sb.AppendLine(string.Format("FN:{0}", _contactPerson.FullName.SafeVcardString()));
            sb.AppendLine(string.Format("ORG:{0}", _client.CompanyName.SafeVcardString()));
            sb.AppendLine(string.Format("TEL;{0};VOICE:{1}", WorkOrHome, _contactPerson.GetFirstTelephoneNumber().SafeVcardString()));
            sb.AppendLine(string.Format("TEL;CELL;VOICE:{0}", _contactPerson.GetFirstMobileNumber().SafeVcardString()));
            sb.AppendLine(string.Format("ADR;{0},PREF:;;{2};{3};;{1};{4}", WorkOrHome, _client.PostalCode, _client.StreetName + " " + _client.HouseNumber, _client.City, _client.CountryClass.Short));
            foreach (var extraAddres in _client.GetAllExtraAddress())
            {
                sb.AppendLine(string.Format("ADR;{0}:;;{2};{3};;{1};{4}", WorkOrHome, extraAddres.PostalCode, extraAddres.StreetName + " " + extraAddres.HouseNumber, extraAddres.City, extraAddres.CountryClass.Short));
            }

            bool firstAddress = true;
            foreach (var addres in _contactPerson.GetAllEmailAddresses())
            {
                sb.AppendLine(string.Format("EMAIL;{0}INTERNET:{1}", firstAddress ? "PREF;" : string.Empty, addres.SafeVcardString()));
                firstAddress = false;
            }

            if (_contactPerson.IsMale)
            {
                sb.AppendLine("GENDER:M");
            }
            if (_contactPerson.IsFemale)
            {
                sb.AppendLine("GENDER:F");
            }
        }
    }
}
