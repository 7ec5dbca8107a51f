/*
 * Builds a Twinfield dimensions XML document from a given set of clients, with one debtor
 * dimension per client. PrepareXmlDocument is the entry point: it creates the document and root,
 * then appends a dimension per client made of basic fields, a financials block and an invoice
 * address block. The office code comes from the Session passed to the constructor, so every
 * dimension in one document carries the same office. CreateExportFile is not supported here, so
 * the document has to be obtained through PrepareXmlDocument.
 */
using Norlania.Library.DataTypes;
using System.Collections.Generic;
using System.Xml;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules.Twinfield;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToTwinfield : ExportDebtorsToAccountingSystem
    {
        private Session _session;
        private static string _clientDimentionType = "DEB";
        /// <summary>
        /// Debtor code used for every client whose number is null or empty.
        /// </summary>
        private static string _defaultDebtorCode = "1000";

        public ExportDebtorsToTwinfield(Session session)
        {
            _session = session;
        }

        public XmlDocument PrepareXmlDocument(IEnumerable<Client> clients)
        {
            XmlDocument doc = CreateEmptyXmlDocumentWithDeclaration();
            XmlElement rootElement = CreateRootElement(doc);

            foreach (Client client in clients)
            {
                XmlElement dimentionElement = CreateDimension(doc, client);
                rootElement.AppendChild(dimentionElement);
            }

            doc.AppendChild(rootElement);
            return doc;
        }

        private XmlDocument CreateEmptyXmlDocumentWithDeclaration()
        {
            XmlDocument doc = new();

            XmlNamespaceManager nsmgr = new(doc.NameTable);
            nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            return doc;
        }

        private static XmlElement CreateRootElement(XmlDocument doc)
        {
            // Declares the xsi namespace on the root through an attribute literally named
            // "xmlns:xsi".
            XmlAttribute nsAttribute = doc.CreateAttribute("xmlns:xsi");
            nsAttribute.Value = "http://www.w3.org/2001/XMLSchema-instance";

            XmlElement rootElement = doc.CreateElement("dimensions");
            rootElement.SetAttributeNode(nsAttribute);

            return rootElement;
        }

        private XmlElement CreateDimension(XmlDocument doc, Client client)
        {
            XmlElement dimension = doc.CreateElement("dimension");
            dimension.AppendTextChild("office", _session.CompanyCode);
            dimension.AppendTextChild("type", _clientDimentionType);
            // Companies are named by the company's full name and persons by their formal name. The
            // same rule sets the address name below, where persons get an empty name.
            dimension.AppendTextChild("name", client.IsCompany ? client.CompanyFullName : client.FormalName);
            dimension.AppendTextChild("code", GetDebtorCode(client));

            dimension.AppendChild(CreateFinancialsElement(doc, client));
            dimension.AppendChild(CreateAddressesElement(doc, client));

            return dimension;
        }

        private XmlElement CreateFinancialsElement(XmlDocument doc, Client client)
        {
            XmlElement financialsElement = doc.CreateElement("financials");
            financialsElement.AppendTextChild("matchtype", "customersupplier");
            financialsElement.AppendTextChild("payavailable", FormatBoolean(false));

            var ebillingMail = TwinfieldTools.GetTwinfieldApprovedEmailAddress(client.BillingEmailAddress);

            // E-billing is switched on only when the client wants PDF invoices and the billing
            // address gives a non-empty address after Twinfield's e-mail check. For example,
            // SendPdfInvoice true with an empty result writes "false", and the possibly empty
            // address is still written to ebillmail.
            var ebillingEnabled = client.SendPdfInvoice && !string.IsNullOrEmpty(ebillingMail);
            financialsElement.AppendTextChild("ebilling", FormatBoolean(ebillingEnabled));
            financialsElement.AppendTextChild("ebillmail", ebillingMail);

            return financialsElement;
        }

        private XmlElement CreateAddressesElement(XmlDocument doc, Client client)
        {
            XmlElement addressesElement = doc.CreateElement("addresses");
            XmlElement addressElement = doc.CreateElement("address");

            // Marks this single address as the default invoice address.
            XmlAttribute typeAttr = doc.CreateAttribute("type");
            typeAttr.Value = "invoice";
            addressElement.SetAttributeNode(typeAttr);

            XmlAttribute defaultAttr = doc.CreateAttribute("default");
            defaultAttr.Value = "true";
            addressElement.SetAttributeNode(defaultAttr);

            addressElement.AppendTextChild("name", client.IsCompany ? client.CompanyFullName : string.Empty);
            addressElement.AppendTextChild("country", client.CountryClass.Code);
            addressElement.AppendTextChild("city", client.City);
            addressElement.AppendTextChild("postcode", client.PostalCode);
            // The phone, fax and e-mail values are each passed through the Twinfield check helpers
            // before they are written.
            addressElement.AppendTextChild("telephone", TwinfieldTools.GetTwinfieldApprovedPhoneNumber(client.GetFirstPhoneNumber()));
            addressElement.AppendTextChild("telefax", TwinfieldTools.GetTwinfieldApprovedPhoneNumber(client.GetFirstFaxNumber()));
            addressElement.AppendTextChild("email", TwinfieldTools.GetTwinfieldApprovedEmailAddress(client.GetFirstEmailAddress()));

            addressesElement.AppendChild(addressElement);
            return addressesElement;
        }

        protected string GetDebtorCode(Client client)
        {
            // The null-conditional check lets a null client fall through to the default code
            // instead of failing on Number.
            if (!string.IsNullOrEmpty(client?.Number))
                return client.Number;
            return _defaultDebtorCode;
        }

        private string FormatBoolean(bool value)
        {
            // Produces the lowercase "true"/"false" text written into the financials elements.
            if (!value)
                return "false";
            return "true";
        }

        public override void CreateExportFile()
        {
            throw new System.NotSupportedException();
        }
    }
}
