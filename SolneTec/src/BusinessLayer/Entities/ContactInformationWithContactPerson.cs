/*
 * Pairs contact information with a contact person's name in a two-string tuple and exposes each
 * item under a readable name. ToString joins the two with " - " through StringTools.JoinSkipEmpty.
 */
using System;

using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
	public class ContactInformationWithContactPerson : Tuple<string, string>
	{
		public ContactInformationWithContactPerson(string contactInformation, string contactPerson) :
			base(contactInformation, contactPerson)
		{ }

		public string ContactInformation => Item1;

		public string ContactPersonName => Item2;

		public override string ToString() => StringTools.JoinSkipEmpty(" - ", ContactInformation, ContactPersonName);
	}
}
