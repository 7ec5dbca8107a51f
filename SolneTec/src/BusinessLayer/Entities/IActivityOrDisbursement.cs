/*
 * Shared contract for activities and disbursements that can be cancelled and split over clients,
 * with client relationships read together, set per client with a percentage, or deleted together.
 */
using System;
using System.Collections.Generic;


namespace SolneTec.BusinessLayer.Entities
{
    public interface IActivityOrDisbursement
    {
        DateTime Date { get; }
        string Description { get; }
        bool IsCanceled { get; set; }

        decimal PercentageIsBilled { get; }
        ICollection<IClientRelationship> GetAllPartyRelationships();
        void SetClientRelationship(Guid clientId, decimal percentage);
        void DeleteAllClientRelationships();
    }
}
