/*
 * Serves as the base for the filters here. Derived classes define Reset and SetWhereClauses, and
 * this class adds a per-instance cache of opened business objects and a way to render the where
 * clause as text.
 */
using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public abstract class DataFilter : IDataFilter
    {
        private Dictionary<Guid, IBusinessObject> _cache = new Dictionary<Guid, IBusinessObject>();

        public abstract void Reset();

        public abstract void SetWhereClauses(IDbWhereClause selectCmd);

        /// <summary>
        /// Returns default(T) for Guid.Empty. Otherwise the first call creates a T, opens it by id
        /// and stores it, and later calls with the same id return the stored object without opening
        /// again. The cache is keyed only by id, and nothing here removes entries.
        /// </summary>
        protected T Get<T>(Guid id) where T : IBusinessObject, new()
        {
            if (id == Guid.Empty)
                return default(T);

            IBusinessObject result;
            if (_cache.TryGetValue(id, out result))
                return (T)result;

            IBusinessObject item = new T();
            item.Open(id);
            _cache.Add(id, item);
            return (T)item;
        }

        /// <summary>
        /// Valuable for debugging,
        /// You can see what filter has put into the whereclausule that if working on the database
        /// </summary>
        public string GetWhereString()
        {
            // A throwaway command is used, so rendering the text leaves any real query untouched.
            SelectDataCommand selectDataCommand = new SelectDataCommand();
            SetWhereClauses(selectDataCommand);
            return selectDataCommand.Where.ToString();
        }
    }
}
