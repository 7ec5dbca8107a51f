/*
 * Holds the client, an optional case and the billing sender for one billing target, keeping only
 * the lawyer or company id that the configured company structure uses. The structure is read from
 * Configuration once, when the class is first used, and both the constructor and SenderId switch
 * on it. Equality and hashing use the four ids, so instances with the same client, case and sender
 * ids compare equal whatever Client and Case objects they hold.
 */
using System;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer
{
    public class ClientBillingInformation
    {
        private static Configuration.CompanyStructure _companyStructure = Configuration.Instance.GetCompanyStructure();

        public readonly Guid ClientId;
        public readonly Guid CaseId;
        public readonly Guid LawyerId;
        public readonly Guid CompanyId;
        public readonly Client Client;
        public readonly Case Case;

        /// <summary>
        /// Throws when client is null, and a null case leaves CaseId empty. Example: under
        /// CompanyPerLawyer, passing lawyer L and company C stores LawyerId L and CompanyId
        /// Guid.Empty, so the unused id never affects equality. A structure value not listed leaves
        /// both ids empty.
        /// </summary>
        public ClientBillingInformation(Client client, Case c, Guid lawyerId, Guid companyId)
        {
            if (client == null)
                throw new NullReferenceException("client cannot be null");
            Client = client;
            ClientId = client.Id;

            if (c == null)
            {
                Case = null;
                CaseId = Guid.Empty;
            }
            else
            {
                Case = c;
                CaseId = c.Id;
            }

            switch (_companyStructure)
            {
                case Configuration.CompanyStructure.OneCompany:
                    LawyerId = Guid.Empty;
                    CompanyId = Guid.Empty;
                    break;
                case Configuration.CompanyStructure.CompanyPerLawyer:
                    LawyerId = lawyerId;
                    CompanyId = Guid.Empty;
                    break;
                case Configuration.CompanyStructure.CompanyList:
                    LawyerId = Guid.Empty;
                    CompanyId = companyId;
                    break;
            }

        }

        /// <summary>
        /// Returns whichever id the constructor kept, and Guid.Empty for OneCompany or any unlisted
        /// structure.
        /// </summary>
        public Guid SenderId
        {
            get
            {
                switch (_companyStructure)
                {
                    case Configuration.CompanyStructure.OneCompany:
                        return Guid.Empty;
                    case Configuration.CompanyStructure.CompanyPerLawyer:
                        return LawyerId;
                    case Configuration.CompanyStructure.CompanyList:
                        return CompanyId;
                    default:
                        return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// True when a case with a non-empty Id was given to the constructor.
        /// </summary>
        public bool UseSeparateCase => CaseId != Guid.Empty;

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var other = obj as ClientBillingInformation;
            if (other == null) return false;
            if (other.ClientId != ClientId) return false;
            if (other.CaseId != CaseId) return false;
            if (other.LawyerId != LawyerId) return false;
            if (other.CompanyId != CompanyId) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return 17 * (23 * ClientId.GetHashCode()) * (23*CaseId.GetHashCode()) * (23 * LawyerId.GetHashCode()) * (23 * CompanyId.GetHashCode());
        }




    }
}
