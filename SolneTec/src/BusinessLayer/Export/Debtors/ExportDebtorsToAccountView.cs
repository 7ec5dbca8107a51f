/*
 * Builds an XML debtor file for the client list and saves it as Windows-1252 under the target name
 * with "_debtor" appended. CreateExportFile renames the file and creates the document, and
 * CreateLines then fills one VFPData root with a debtor element per client. How often AddClients
 * runs depends on the configured company structure. In the per-lawyer and per-company cases, the
 * loop sets the shared _employeeId or _companyId field before each pass, and CreateDebtorElement
 * reads those fields to look up the debtors book number. Both fields are reset to Guid.Empty
 * afterwards.
 */
using Norlania.Library.DataTypes;
using System;
using System.Linq;
using System.Xml;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.Export.Invoices;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToAccountView : ExportDebtorsToAccountingSystem
    {
        private string _fileSufix = "_debtor";
        /// <summary>
        /// Created in CreateExportFile and used by every element factory below, so
        /// CreateRootElement and CreateDebtorElement must not run before it exists.
        /// </summary>
        private XmlDocument _xmlDocument;

        public override void CreateExportFile()
        {
            _fileName = AddSufixToFileName(_fileSufix, _fileName);
            _xmlDocument = CreateEmptyXmlDocumentWithDeclaration();
            CreateLines(_fileName);
        }

        private void CreateLines(string batchFileName)
        {
            XmlElement eExact = CreateRootElement();
            var companyStructure = Configuration.Instance.GetCompanyStructure();
            // A single pass is enough when there is one company or when the caller has already set
            // an employee or company filter. In that case the filter fields are used as they stand
            // and are not looped over.
            if (companyStructure == Configuration.CompanyStructure.OneCompany ||
                _employeeId != Guid.Empty || _companyId != Guid.Empty)
            {
                AddClients(eExact);
            }
            else if (companyStructure == Configuration.CompanyStructure.CompanyPerLawyer)
            {
                var employees = new EmployeeList();
                employees.ReadActiveEmployees();
                foreach (var employeeId in employees.Select(x => x.Id))
                {
                    _employeeId = employeeId;
                    AddClients(eExact);
                }

                // Restores the unfiltered state so the loop's last employee does not stay set on
                // this instance.
                _employeeId = Guid.Empty;
            }
            else if (companyStructure == Configuration.CompanyStructure.CompanyList)
            {
                var companies = new CompanyList();
                companies.ReadAll();
                foreach (var companyId in companies.Select(x => x.Id))
                {
                    _companyId = companyId;
                    AddClients(eExact);
                }

                _companyId = Guid.Empty;
            }

            // When no structure branch matches, the root is still appended and saved with no
            // debtor children.
            _xmlDocument.AppendChild(eExact);
            _xmlDocument.SaveAsWindows1252(batchFileName);
        }

        private void AddClients(XmlElement eExact)
        {
            foreach (Client client in GetClientList())
            {
                XmlElement debtorElement = CreateDebtorElement(client);
                eExact.AppendChild(debtorElement);
            }
        }

        private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
        {
            XmlDocument doc = new();

            XmlNamespaceManager nsmgr = new(doc.NameTable);
            nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            return doc;
        }

        private XmlElement CreateRootElement()
        {
            // The xsi prefix and namespace URI produce an xsi:noNamespaceSchemaLocation attribute
            // on the root that points at the debtor schema.
            XmlAttribute nsAttribute = _xmlDocument.CreateAttribute("xsi", "noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
            nsAttribute.Value = "http://www.accountsoftware.nl/COM-Talk_Debtor.xsd";

            XmlElement rootElement = _xmlDocument.CreateElement("VFPData");
            rootElement.SetAttributeNode(nsAttribute);
            return rootElement;
        }

        private XmlElement CreateDebtorElement(Client client)
        {
            XmlElement xDebtor = _xmlDocument.CreateElement("debtor");

            // The search code comes from the company name, or from the last name when the company
            // name is empty, and is upper-cased. For example, "Jansen" becomes "JANSEN", and
            // src_code keeps at most 10 characters of it.
            var sourceCode = client.CompanyName;
            if (string.IsNullOrEmpty(sourceCode))
                sourceCode = client.LastName;
            sourceCode = sourceCode.ToUpperInvariant();

            // The book number depends on the current _employeeId and _companyId, which is why
            // CreateLines sets those fields before each AddClients pass.
            var bookValue = AccountingBookTools.Instance
                .GetBookNumberAsInteger(AccountingBook.Debtors, _employeeId, _companyId);
            var bookNumber = bookValue.ToString();

            string accountName, administrationName;
            // For a person, the formal name is the account name and admin_name stays empty. For a
            // company, the company's full name is the account name and the formal name goes to
            // admin_name.
            if (string.IsNullOrEmpty(client.CompanyName))
            {
                accountName = client.FormalName;
                administrationName = string.Empty;
            }
            else
            {
                accountName = client.CompanyFullName;
                administrationName = client.FormalName;
            }

            xDebtor.AppendTextChild("trnuid", client.Id.ToString().CutStringOnMaxLength(8));
            xDebtor.AppendTextChild("busobj", "AR1");
            xDebtor.AppendTextChild("sub_nr", GetDebtorCode(client));
            xDebtor.AppendTextChild("acct_nr", bookNumber.CutStringOnMaxLength(10));
            xDebtor.AppendTextChild("acct_name", accountName.CutStringOnMaxLength(40));
            xDebtor.AppendTextChild("src_code", sourceCode.CutStringOnMaxLength(10));
            xDebtor.AppendTextChild("admin_name", administrationName.CutStringOnMaxLength(40));
            xDebtor.AppendTextChild("address1", GetStreetNameWithNumber(client, 80));
            xDebtor.AppendTextChild("post_code", client.PostalCode.CutStringOnMaxLength(10));
            xDebtor.AppendTextChild("city", client.City.CutStringOnMaxLength(35));
            xDebtor.AppendTextChild("lng_code", LanguageTools.Instance.GetRFC4646(client.Language).CutStringOnMaxLength(5));

            return xDebtor;
        }

        private string GetDebtorCode(Client client)
        {
            if (!string.IsNullOrEmpty(client.Number))
                return client.Number.CutStringOnMaxLength(10);
            // Clients without a number all share the fixed debtor code "16000".
            return "16000";
        }

        private string GetStreetNameWithNumber(Client client, int maxLength)
        {
            var streetName = client.StreetName.Trim();
            var houseNumber = client.HouseNumber.Trim();

            // The street is first capped at maxLength, and when street plus space plus house
            // number still overflows, the street is capped again by the overflow. For example,
            // with maxLength 80, an 80-character street and house number "12" give 83 characters,
            // so the street is cut to 77 and the result has 80.
            var streetWithNumber = $"{streetName.CutStringOnMaxLength(maxLength)} {houseNumber}";
            if (streetWithNumber.Length > maxLength)
                streetWithNumber = $"{streetName.CutStringOnMaxLength(maxLength - (streetWithNumber.Length - maxLength))} {houseNumber}";

            // The trim removes the trailing space left when the house number is empty.
            return streetWithNumber.Trim();
        }
    }
}
