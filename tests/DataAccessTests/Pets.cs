/*
 * Builds a throwaway MySQL database with a Pets table, along with the record, crud, filter and
 * list types that map it. PetData names four fields; each column is the table name followed by the
 * field name. PetsOfOwner reads those records through a crud, narrowed by OwnerFilter to one
 * owner. Pet wraps a loaded PetData for PetList, and Dispose drops the database.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

namespace DataAccessTests
{
    /// <summary>
    /// A database of its own on the server that IXMEMEX_TEST_MYSQL names, with one table "Pets" in
    /// the column naming NorlaniaDataAccess expects; dropped afterwards.
    /// </summary>
    public class TestDatabase : IDisposable
    {
        /// <summary>
        /// The connection string has no database; Connect appends one, and Raw uses it as it is, so
        /// SQL given to Raw must qualify tables with Name.
        /// </summary>
        private static readonly string Server = Environment.GetEnvironmentVariable("IXMEMEX_TEST_MYSQL");
        /// <summary>
        /// Eight hex digits of a new Guid give each instance a database of its own.
        /// </summary>
        public readonly string Name = "datatest" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public TestDatabase()
        {
            Raw("CREATE DATABASE " + Name);
            // For example, the field "Nickname" in PetData is the column PetsNickname here.
            Raw("CREATE TABLE " + Name + ".Pets (PetsGUID CHAR(36) NOT NULL PRIMARY KEY, PetsIsDeleted TINYINT(1) NOT NULL DEFAULT 0, " +
                "PetsLastModifiedTime DATETIME NULL, PetsNickname VARCHAR(80) NOT NULL DEFAULT '', PetsLegs INT NOT NULL DEFAULT 0, " +
                "PetsColour INT NOT NULL DEFAULT 0, PetsOwnerGUID CHAR(36) NULL)");
        }

        /// <summary>
        /// The factory keeps one instance per thread, so each test connects on its own thread.
        /// </summary>
        public void Connect()
        {
            DataCommandFactory.Instance.SetMySqlConnectionString(Server + ";Database=" + Name);
        }

        /// <summary>
        /// Runs SQL past NorlaniaDataAccess, straight on MySql.Data, with values as @p0, @p1...; returns the first
        /// column of the first row.
        /// </summary>
        public object Raw(string sql, params object[] values)
        {
            // Each call opens and disposes its own connection, apart from the one the factory
            // uses.
            using (var connection = new MySqlConnection(Server))
            {
                connection.Open();
                using (var command = new MySqlCommand(sql, connection))
                {
                    // Values bind by position: values[0] is @p0, values[1] is @p1.
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    return command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
            Raw("DROP DATABASE " + Name);
        }
    }

    public class Colour : DataValue<int>
    {
        /// <summary>
        /// Undefined is left out of GetAll and is passed as the last argument to GetByDbValue.
        /// </summary>
        public static Colour Undefined = new Colour { _dbValue = 0 };
        public static Colour Black = new Colour { _dbValue = 1 };
        public static Colour White = new Colour { _dbValue = 2 };

        public static IEnumerable<Colour> GetAll()
        {
            yield return Black;
            yield return White;
        }

        public static Colour GetByDbValue(int value) => GetByDbValue(value, GetAll(), Undefined);
    }

    internal class PetData : RecordAbstract
    {
        // Field declarations
        private DataStringField _name;
        private DataField<int> _legs;
        private DataObjectField<Colour, int> _colour;
        private DataField<Guid> _ownerId;

        public PetData()
        {
            RecordInformation.TableName = "Pets";
        }

        protected override void InitializeFields()
        {
            _name = new DataStringField("Nickname");
            _legs = new DataField<int>("Legs");
            _colour = new DataObjectField<Colour, int>("Colour");
            _ownerId = new DataField<Guid>("OwnerGUID");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(4);
            _dataFields.Add(_name);
            _dataFields.Add(_legs);
            _dataFields.Add(_colour);
            _dataFields.Add(_ownerId);
        }

        /// <summary>
        /// Casts the source to PetData, so cloning from another record type throws
        /// InvalidCastException. The fields taken over here must match the four set in
        /// InitializeFields.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            var other = (PetData)that;
            _name = other._name.Clone();
            _legs = other._legs.Clone();
            _colour = other._colour.Clone();
            _ownerId = other._ownerId.Clone();
        }

        // Property getters
        public DataStringField Name => _name;
        public DataField<int> Legs => _legs;
        public DataObjectField<Colour, int> Colour => _colour;
        public DataField<Guid> OwnerId => _ownerId;
    }

    internal class PetCrud : Crud<PetData>
    {
        public override string TableName
        {
            // Must match RecordInformation.TableName in PetData and the table that TestDatabase
            // creates.
            get { return "Pets"; }
        }
    }

    internal class OwnerFilter : IDataFilter
    {
        public Guid OwnerId { get; set; }

        /// <summary>
        /// After a Reset, both methods below still add the owner condition, with Guid.Empty as its
        /// value.
        /// </summary>
        public void Reset()
        {
            OwnerId = Guid.Empty;
        }

        /// <summary>
        /// SetWhereClauses and GetWhereString build the same condition on PetsOwnerGUID, so a
        /// change to one belongs in the other.
        /// </summary>
        public void SetWhereClauses(IDbWhereClause selectCmd)
        {
            selectCmd.Where.AddWhere("PetsOwnerGUID", OwnerId);
        }

        public string GetWhereString()
        {
            var where = new WhereClause();
            where.AddWhere("PetsOwnerGUID", OwnerId);
            return where.ToString();
        }
    }

    /// <summary>
    /// The pets of one owner, as SolneTec's OneToMany classes are made.
    /// </summary>
    internal class PetsOfOwner : GenericOneToMany<PetData>
    {
        /// <summary>
        /// Fills the base class's protected fields: the owner id, the crud that loads records, and
        /// a filter on that owner.
        /// </summary>
        public PetsOfOwner(ICrud crud, Guid ownerId)
        {
            _oneId = ownerId;
            _crud = crud;
            _filter = new OwnerFilter { OwnerId = ownerId };
        }
    }

    /// <summary>
    /// A read-only wrapper around a loaded PetData: Delete, Save and Open throw
    /// NotSupportedException.
    /// </summary>
    public class Pet : IBusinessObject
    {
        private PetData _data;

        public Guid Id => _data.RecordInformation.Id;
        public string Name => _data.Name.Value;
        /// <summary>
        /// Throws InvalidCastException for any IData that is not a PetData.
        /// </summary>
        public void SetData(IData data) { _data = (PetData)data; }
        public void Delete() { throw new NotSupportedException(); }
        public void Save() { throw new NotSupportedException(); }
        public void Open(Guid id) { throw new NotSupportedException(); }
        public DataValidation Validate() { return new DataValidation(); }
    }

    internal class PetList : GenericEntityList<Pet>
    {
        public PetList(ICrud crud) : base(crud) { }
    }
}
