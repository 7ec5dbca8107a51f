/*
 * Adds a read-only email and case id to a client holder.
 */
using System;
using Norlania.BusinessLogic;


namespace SolneTec.BusinessLayer.Entities
{
    public interface IHasEmail : IHasClient
    {
        Email Email { get; }
        Guid CaseId { get; }
    }
}
