/*
 * Event data naming the affected record by Guid and what happened to it; DataAction numbering
 * starts at 1, so an unset action (0) matches no member.
 */
using System;

namespace Norlania.DataAccess.AbstractClasses
{
	public class DataChangedEventArgs : EventArgs
	{
		private Guid _id;
		private DataAction _action;

		public Guid Id
		{
			get { return _id; }
			set { _id = value; }
		}
		public DataAction Action
		{
			get { return _action; }
			set { _action = value; }
		}

		public enum DataAction
		{
			DataAdded = 1,
			DataChanged,
			DataRemoved,
			AllDataChanged
		}
	}
}
