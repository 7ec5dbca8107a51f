/*
 * Internal data record that links a tag id to a tagged object's id.
 */
using System;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
	internal interface ITagRelationshipData : IData
	{
		DataField<Guid> TagId { get; }

		DataField<Guid> ObjectId { get; }
	}
}
