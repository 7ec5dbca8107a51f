/*
 * Gives shared access to links between disbursements and concepts in the DisbursementsOnConcept
 * table, and can flag many links as deleted at once.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class ConceptDisbursementCrud : Crud<ConceptDisbursementRelationship>
	{
		private static ConceptDisbursementCrud _instance;

		private ConceptDisbursementCrud ()
		{
		}

		public static ConceptDisbursementCrud Instance
		{
			get
			{
				if (_instance == null)
					_instance = new ConceptDisbursementCrud();
				return _instance;
			}
		}

		public override string TableName
		{
			get { return "DisbursementsOnConcept"; }
		}

		/// <summary>
		/// Uses the same soft delete as for activity links. One update sets IsDeleted to true on
		/// every link row whose disbursement id is in disbursementIds, whichever concept it belongs
		/// to. No rows are removed, and the empty relationship object only provides the column
		/// suffix.
		/// </summary>
		public void RemoveFromConcepts ( ICollection<Guid> disbursementIds )
		{
			ConceptDisbursementRelationship relationship = new ConceptDisbursementRelationship ();

			using ( IDbUpdateCommand command = DataCommandFactory.Instance.GetUpdateDataCommand () )
			{
				command.TableName = TableName;

				command.AddValue ( TableName + "IsDeleted", true );
				command.Where.AddWhere ( TableName + relationship.DisbursementId.DatabaseField, disbursementIds );

				command.Execute ();
			}
		}
	}
}
