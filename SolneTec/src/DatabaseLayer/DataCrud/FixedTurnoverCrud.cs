/*
 * Gives shared access to fixed turnover rows and can flag a batch of them as credited with a
 * single update.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class FixedTurnoverCrud : Crud<FixedTurnoverData>
	{
		private static FixedTurnoverCrud _instance;

		private FixedTurnoverCrud ()
		{
		}

		public static FixedTurnoverCrud Instance
		{
			get
			{
				if (_instance == null)
					_instance = new FixedTurnoverCrud();
				return _instance;
			}
		}

		public override string TableName
		{
			get { return "FixedTurnover"; }
		}

		/// <summary>
		/// When fixedTurnoverIds is null or empty, the method returns before any command is
		/// created, so the database is not touched. Otherwise it sets IsCredited to true on each
		/// row whose GUID column is in the collection. For example, three ids flag those three
		/// rows, and ids with no matching row change nothing.
		/// </summary>
		public void MarkAsCredited ( ICollection<Guid> fixedTurnoverIds )
		{
			if ( fixedTurnoverIds == null )
			{
				return;
			}

			if ( fixedTurnoverIds.Count == 0 )
			{
				return;
			}

			FixedTurnoverData tempFixedTurnoverData = new FixedTurnoverData ();

			using ( IDbUpdateCommand command = DataCommandFactory.Instance.GetUpdateDataCommand () )
			{
				command.TableName = TableName;

				command.AddValue ( TableName + tempFixedTurnoverData.IsCredited.DatabaseField, true );
				command.Where.AddWhere ( TableName + "GUID", fixedTurnoverIds );

				command.Execute ();
			}
		}
	}
}
