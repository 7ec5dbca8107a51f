/*
 * Reads disbursements or clients together with the disbursement–client link row from the
 * DisbursementClientAndRelationship query, through the shared GetRelationship of
 * ManyToManyRelationshipReader. Each public method builds a DisbursementClientRelationshipFilter
 * and picks which side's crud fills DataWithRelationship.Data, while the link crud always fills
 * Relationship.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    internal class DisbursementClientAndRelationshipReader : ManyToManyRelationshipReader
    {
        /// <summary>
        /// Created on first access of Instance and reused afterwards.
        /// </summary>
        private static DisbursementClientAndRelationshipReader _instance;

        private DisbursementClientAndRelationshipReader()
        {
            // Both fields must be set before any GetRelationship call, because it selects from
            // _queryName and reads the link fields through _crudRelationship.
            _queryName = "DisbursementClientAndRelationship";
            _crudRelationship = DisbursementClientRelationshipCrud.Instance;

        }

        public static DisbursementClientAndRelationshipReader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DisbursementClientAndRelationshipReader();
                }
                return _instance;
            }
        }

        public ICollection<DataWithRelationship> GetNonBilledDisbursementRelationships(Guid clientId)
        {
            // Passes false for the billed flag, so only links not marked as billed are returned.
            return this.GetIsBilledDisbursementRelationships(clientId, false);
        }

        private ICollection<DataWithRelationship> GetIsBilledDisbursementRelationships(Guid clientId, bool isBilled)
        {
            // Filters on client and billed flag; the disbursement columns fill Data.
            DisbursementClientRelationshipFilter filter = new DisbursementClientRelationshipFilter();

            filter.ClientId = clientId;
            filter.IsBilled = isBilled;

            return GetRelationship(filter, DisbursementCrud.Instance);
        }

        private ICollection<DataWithRelationship> GetIsBilledDisbursementRelationships(Guid clientId, Guid caseId, bool isBilled)
        {
            DisbursementClientRelationshipFilter relationshipFilter = new DisbursementClientRelationshipFilter();

            relationshipFilter.ClientId = clientId;
            relationshipFilter.IsBilled = isBilled;

            DisbursementFilter disbursementFilter = new DisbursementFilter();
                disbursementFilter.CaseId = caseId;

            FilterCollection relationFilterCollection = new FilterCollection();
            relationFilterCollection.AddFilter(relationshipFilter);
            relationFilterCollection.AddFilter(disbursementFilter);

            return GetRelationship(relationFilterCollection, DisbursementCrud.Instance);
        }

        public ICollection<DataWithRelationship> GetDisbursementRelationship(Guid clientId)
        {
            // Only ClientId is set; IsBilled is not assigned here.
            DisbursementClientRelationshipFilter filter = new DisbursementClientRelationshipFilter();

            filter.ClientId = clientId;

            return GetRelationship(filter, DisbursementCrud.Instance);
        }

        public ICollection<DataWithRelationship> GetClientsByDisbursementId(Guid disbursementId)
        {
            DisbursementClientRelationshipFilter filter = new DisbursementClientRelationshipFilter();
            filter.DisbursementId = disbursementId;
            // ClientCrud reads the Data side, so each result holds a client linked to the
            // disbursement plus the link row.
            return GetRelationship(filter, ClientCrud.Instance);
        }
    }
}
