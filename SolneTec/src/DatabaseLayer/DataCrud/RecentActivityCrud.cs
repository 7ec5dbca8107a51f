/*
 * Reads the recent-activity rows of the user named in Configuration, skipping rows flagged as
 * deleted. It either returns the full records or the case ids of the activities they point to.
 * Both reads fetch at most ten rows ordered by InputTime.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataStructure;
using SolneTec.BusinessLayer;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class RecentActivityCrud : Crud<RecentActivityData>
	{
		private static RecentActivityCrud _instance;

		private RecentActivityCrud ()
		{
		}

		public static RecentActivityCrud Instance
		{
			get
			{
				if (_instance == null)
					_instance = new RecentActivityCrud();
				return _instance;
			}
		}

		public override string TableName
		{
			get { return "RecentActivities"; }
		}

		/// <summary>
		/// Returns the matching rows as full records, up to ten because of Top. An empty list comes
		/// back when the user has no undeleted entries.
		/// </summary>
		public ICollection<RecentActivityData> ReadRecentActivityListForCurrentUser ()
		{
			List<RecentActivityData> recentActivityDataList = new List<RecentActivityData>(10);
			using ( IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand () )
			{
				RecentActivityData tempData = new RecentActivityData ();

				command.TableName = TableName;
				command.Top = 10;

				command.Where.AddWhere ( TableName + "IsDeleted", false );
				command.Where.AddWhere ( TableName + "UserName", Configuration.Instance.UserName );

				command.AddOrderByField ( TableName + tempData.InputTime.DatabaseField, false );

				// Both field sets must be registered before Execute so that the selected columns
				// are there for ReadFromSelectCommand to fill each record.
				SetRecordInformationFields ( command );
				SetDataFields ( command );

				command.Execute ();

				// The loop ends when ReadFromSelectCommand returns false. Each true result leaves
				// the current row in tempData, which is then added to the list.
				while ( ReadFromSelectCommand ( command, out tempData ) )
				{
					recentActivityDataList.Add ( tempData );
				}
			}
			return recentActivityDataList;
		}

		/// <summary>
		/// Joins each recent-activity row to its activity and collects that activity's case GUID
		/// into a Set. Duplicates therefore collapse: ten recent activities spread over three cases
		/// yield three ids. At most ten rows are read, so at most ten ids come back.
		/// </summary>
		public ICollection<Guid> ReadRecentCaseIdsForCurrentUser ()
		{
			Set<Guid> recentCaseIds = new Set<Guid>();
			using ( IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand () )
			{
				RecentActivityData tempData = new RecentActivityData ();

				// Written out as a literal, but it matches TableName, which the filters and
				// ordering below rely on as their column prefix.
				command.TableName = "RecentActivities";
				command.AddInnerJoin ( "Activities", "ActivitiesGUID", "RecentActivitiesActivityGUID", false );

				command.Top = 10;

				command.Where.AddWhere ( TableName + "IsDeleted", false );
				command.Where.AddWhere ( TableName + "UserName", Configuration.Instance.UserName );

				command.AddOrderByField ( TableName + tempData.InputTime.DatabaseField, false );

				// Only the joined case column is selected. It is read directly with GetGuid rather
				// than through ReadFromSelectCommand.
				command.AddField ( "ActivitiesCaseGUID" );

				command.Execute ();

				while ( command.Read () )
				{
					Guid caseId = command.GetGuid ( "ActivitiesCaseGUID" );
					recentCaseIds.Add ( caseId );
				}
			}
			return recentCaseIds;
		}
	}
}
