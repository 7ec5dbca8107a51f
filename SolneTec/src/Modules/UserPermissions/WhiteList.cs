/*
 * Describes which ids a permission allows: all, none, only the current user's own id, or an
 * explicit list. It tests single ids, narrows employee-id filters, id collections and letter
 * senders, and converts to and from a database string. Own is resolved against
 * GlobalMethods.CurrentUser each time it is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.Modules.UserPermissions
{
	public class WhiteList
	{
		#region Public

		public enum WhiteListType
		{
			All,
			None,
			Own,
			List,
		}

		public WhiteListType Type;

		/// <summary>
		/// Read only when Type is List; a null List there allows nothing.
		/// </summary>
		public IEnumerable<Guid> List { get; set; }

		public bool IsWhiteListed(Guid id) =>
			Type switch
			{
				WhiteListType.All => true,
				WhiteListType.None => false,
				WhiteListType.Own => id == OwnId,
				WhiteListType.List => List != null && List.Contains(id),
				_ => false,
			};

		public void Filter(IDataFilterWithEmployeeIds filter)
		{
			switch (Type)
			{
				// All leaves the filter's employee ids unchanged.
				case WhiteListType.All: break;
				case WhiteListType.Own: filter.EmployeeIds = ListWithOnlyOwnId; break;
				// The list is copied, so later changes to List do not reach the filter; a null
				// List, None or any other type gives an empty set.
				case WhiteListType.List: filter.EmployeeIds = List?.ToList() ?? Enumerable.Empty<Guid>(); break;
				default: filter.EmployeeIds = Enumerable.Empty<Guid>(); break;
			}
		}

		public IEnumerable<Guid> Filter(IEnumerable<Guid> collection)
		{
			if (Type == WhiteListType.All)
			{
				return collection;
			}

			// Own yields only the current user's id, and only if the collection contains it;
			// otherwise the result is empty.
			if (Type == WhiteListType.Own && collection.Contains(OwnId))
			{
				return ListWithOnlyOwnId;
			}

			if (Type == WhiteListType.List && List != null)
			{
				// Intersect drops duplicates and keeps the collection's order.
				return collection.Intersect(List);
			}

			return Enumerable.Empty<Guid>();
		}

		public IEnumerable<ILetterSender> Filter(IEnumerable<ILetterSender> senders)
		{
			if (Type == WhiteListType.All)
			{
				return senders;
			}

			if (Type == WhiteListType.Own)
			{
				return senders.Where(sender => sender.Id == OwnId);
			}

			if (Type == WhiteListType.List && List != null)
			{
				// Filtering is lazy: List.Contains runs while the result is enumerated.
				return senders.Where(sender => List.Contains(sender.Id));
			}

			return Enumerable.Empty<ILetterSender>();
		}

		#endregion

		#region Helper functions

		/// <summary>
		/// Read on each access, so results follow whoever is the current user at call time.
		/// </summary>
		private Guid OwnId => GlobalMethods.CurrentUser.Id;
		private List<Guid> ListWithOnlyOwnId => new() {OwnId};

		#region Serialization

		public static WhiteList FromDatabaseValue(string dbValue)
		{
			// "null" means NULL in database, interpret as everything allowed
			if (dbValue == null)
			{
				return new WhiteList {Type = WhiteListType.All};
			}

			// Any of ';', ',' or '#' separates ids.
			var ids = dbValue.Split(';', ',', '#');

			if (ids.Length == 0)
			{
				return new WhiteList {Type = WhiteListType.None};
			}

			// Keywords are case-sensitive and must stand alone: "OWN;ALL" is parsed as a list.
			if (ids.Length == 1 && ids[0] == "NONE")
			{
				return new WhiteList {Type = WhiteListType.None};
			}

			if (ids.Length == 1 && ids[0] == "ALL")
			{
				return new WhiteList {Type = WhiteListType.All};
			}

			if (ids.Length == 1 && ids[0] == "OWN")
			{
				return new WhiteList {Type = WhiteListType.Own};
			}

			var result = new List<Guid>();
			foreach (var idString in ids)
			{
				// Entries that are not GUIDs are dropped, so "" gives a List type with an empty
				// list.
				if (Guid.TryParse(idString, out var id))
				{
					result.Add(id);
				}
			}

			return new WhiteList {Type = WhiteListType.List, List = result};
		}

		public string ToDatabaseValue()
		{
			if (Type == WhiteListType.All)
			{
				return "ALL";
			}

			if (Type == WhiteListType.Own)
			{
				return "OWN";
			}

			if (Type == WhiteListType.None)
			{
				return "NONE";
			}

			if (Type == WhiteListType.List && List != null)
			{
				// Ids are joined with ';', which FromDatabaseValue splits on.
				return List.Select(id => id.ToString()).JoinSkipEmpty(";");
			}

			// A List type with a null List becomes "", which FromDatabaseValue reads back as an
			// empty List type.
			return "";
		}

		public override bool Equals(object obj)
		{
			if (!(obj is WhiteList other))
			{
				return false;
			}

			if (Type != other.Type)
			{
				return false;
			}

			// Types other than List are equal when Type matches; List types also compare their ids
			// through CollectionTools.
			return Type != WhiteListType.List || CollectionTools<Guid>.Equals(List, other.List);
		}

		public override int GetHashCode()
		{
			if (Type == WhiteListType.List)
			{
				return List.GetHashCode();
			}
			return Type.GetHashCode();
		}

		#endregion

		#endregion
	}
}
