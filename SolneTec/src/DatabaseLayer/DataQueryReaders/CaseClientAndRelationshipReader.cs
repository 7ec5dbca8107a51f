/*
 * Singleton reader over the "CaseClientAndRelationship" query that returns the cases of one client
 * or the clients of one case, each paired with its case-client relationship data. Both lookups
 * pass through GetRelationship of ManyToManyRelationshipReader and differ only in which filter id
 * is set and which crud reads the entity columns.
 */
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
	internal class CaseClientAndRelationshipReader: ManyToManyRelationshipReader
    {
		private static CaseClientAndRelationshipReader _instance;

		private CaseClientAndRelationshipReader()
        {
            _queryName = "CaseClientAndRelationship";
            _crudRelationship = CaseClientRelationshipCrud.Instance;
        }

        public static CaseClientAndRelationshipReader Instance
        {
            get
            {
                // Created on first access and reused afterwards.
                if (_instance == null)
                    _instance = new CaseClientAndRelationshipReader();
                return _instance;
            }
        }

		/// <summary>
		/// Only ClientId is set on the filter; CaseCrud reads the entity part of each row.
		/// </summary>
		public ICollection<ManyToManyRelationshipReader.DataWithRelationship> GetCasesByClientId(Guid clientId)
        {
            CaseClientRelationshipFilter filter = new CaseClientRelationshipFilter() { ClientId = clientId };
            return GetRelationship(filter, CaseCrud.Instance);
        }

        /// <summary>
        /// Only CaseId is set; ClientCrud reads the entity part, so each item holds client data.
        /// </summary>
        public ICollection<ManyToManyRelationshipReader.DataWithRelationship> GetClientsByCaseId(Guid caseId)
        {
            CaseClientRelationshipFilter filter = new CaseClientRelationshipFilter() { CaseId = caseId };
            return GetRelationship(filter, ClientCrud.Instance);
        }
	}
}
