/*
 * Business-object contract for the link between a client and an item, with billing flags, a
 * percentage, a role, a reference, invoice recipients and a contact person given both as an id and
 * as an object.
 */
#pragma warning disable 1591

using System;
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
	/// <summary>
	/// Interface for the relationship between an object and a client
	/// </summary>
	public interface IObjectClient : IBusinessObject
	{
		/// <summary>
		/// Only this id is read-only; every other member can be set.
		/// </summary>
		Guid RelationshipId { get; }

		Guid ClientId { get; set; }

		Guid ItemId { get; set; }

		bool IsBilled { get; set; }

		Trivalent IsProDeo { get; set; }

		decimal Percentage { get; set; }

		Role Role { get; set; }

		string YourReference { get; set; }

		string SendInvoiceTo { get; set; }

		string SendInvoiceCc { get; set; }

		Guid ContactPersonId { get; set; }

		ContactPerson ContactPerson { get; set; }
	}
}
