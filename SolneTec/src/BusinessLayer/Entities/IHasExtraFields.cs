/*
 * Identified object carrying a settable map from extra field definitions to string values.
 */
using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;

namespace SolneTec.BusinessLayer.Entities
{
    public interface IHasExtraFields
    {
        Guid Id { get; }
        IDictionary<ExtraField, string> ExtraFieldValues { get; set; }
    }
}
