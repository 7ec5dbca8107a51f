/*
 * Exposes one shared CRUD accessor for WwftDocumentData records, created on first read of Instance
 * and bound to the WwftDocuments table.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
	internal class WwftDocumentCrud : Crud<WwftDocumentData>
	{
		private static WwftDocumentCrud _instance;


		/// <summary>
		/// Private, so Instance is the only way to get an object.
		/// </summary>
		private WwftDocumentCrud () { }
        public static WwftDocumentCrud Instance
		{
			get {
				if (_instance == null)
					_instance = new WwftDocumentCrud ();
				return _instance;
			}
		}

		public override string TableName { get { return "WwftDocuments"; } }

	}
}
