using Norlania.DataAccess.AbstractClasses;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    /// <summary>
    /// Base class for readers of link queries. A subclass must set _queryName and _crudRelationship
    /// before GetRelationship is called.
    /// </summary>
    internal class ManyToManyRelationshipReader
    {
        internal class DataWithRelationship
        {
            public IData Data { get; set; }
            public IData RelationshipData { get; set; }
        }

        protected string _queryName;
        protected ICrud _crudRelationship;

        /// <summary>
        /// crud decides which side of the link is read. Without a filter every row of the query is
        /// returned, and an empty list comes back when nothing matches.
        /// </summary>
        protected virtual ICollection<DataWithRelationship> GetRelationship(IDataFilter filter, ICrud crud)
        {
            ICollection <DataWithRelationship> returnValue = new List<DataWithRelationship>();

            using (var dataCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dataCommand.TableName = _queryName;

                // Setting up recordinformation of both the crud and the relationship crud
                crud.SetRecordInformationFields(dataCommand);
                _crudRelationship.SetRecordInformationFields(dataCommand);

                // Setting up the data fields
                crud.SetDataFields(dataCommand);
                _crudRelationship.SetDataFields(dataCommand);

                // Setting the filter
                if (filter != null) filter.SetWhereClauses(dataCommand);

                // Then execute and let the data access handle everything
                dataCommand.Execute();

                // Reading the data until we can't read it no more
                IData data;
                while (crud.ReadFromSelectCommand(dataCommand, out data))
                {
                    // The relationship crud must return IRelationshipData, otherwise this cast
                    // throws InvalidCastException.
                    IRelationshipData relationship = (IRelationshipData)_crudRelationship.GetCurrentData(dataCommand);
                    returnValue.Add(new DataWithRelationship() { Data = data, RelationshipData = relationship });
                }
            }

            return returnValue;
        }

    }
}
