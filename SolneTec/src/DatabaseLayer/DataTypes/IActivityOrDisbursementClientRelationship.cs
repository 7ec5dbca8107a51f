/*
 * Data-layer fields of a client-to-item link: the client and item ids, a billed flag and a
 * percentage.
 */
using System;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
	public interface IActivityOrDisbursementClientRelationship : IData
	{
		DataField<Guid> ClientId { get; }

		DataField<Guid> ItemId { get; }

		DataField<bool> IsBilled { get; }

		DataField<decimal> Percentage { get; }
	}
}
