/*
 * Gives shared access to links between activities and concepts in the ActivitiesOnConcept table,
 * and can flag many links as deleted in one update.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class ConceptActivityCrud : Crud<ConceptActivityRelationship>
	{
		private static ConceptActivityCrud _instance;

		public static ConceptActivityCrud Instance
		{
			get
			{
				if (_instance == null)
					_instance = new ConceptActivityCrud();
				return _instance;
			}
		}

		public override string TableName
		{
			get { return "ActivitiesOnConcept"; }
		}

		/// <summary>
		/// Marks links as deleted rather than removing rows: IsDeleted becomes true on every row
		/// whose activity id is in activityIds. For example, passing two ids flags every link row
		/// for those two activities, across all concepts. The empty relationship object only
		/// supplies the activity id column suffix.
		/// </summary>
		public void RemoveFromConcepts ( ICollection<Guid> activityIds )
		{
			ConceptActivityRelationship relationship = new ConceptActivityRelationship ();

			using ( IDbUpdateCommand command = DataCommandFactory.Instance.GetUpdateDataCommand () )
			{
				command.TableName = TableName;

				command.AddValue ( TableName + "IsDeleted", true );
				command.Where.AddWhere ( TableName + relationship.ActivityId.DatabaseField, activityIds );

				command.Execute ();
			}
		}
	}
}
