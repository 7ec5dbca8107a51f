/*
 * Combines tagging and extra fields with a settable category id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public interface IClientOrCase : ITaggable, IHasExtraFields
    {
        Guid CategoryId { get; set; }
    }
}
