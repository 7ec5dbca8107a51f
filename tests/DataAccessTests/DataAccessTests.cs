/*
 * Tests the data-access layer against the TestDatabase fixture: the command factory, PetCrud on
 * the Pets table, nested and failed transactions, reader connections, one-to-many lists,
 * validation, string decryption, where clauses and generated select text. The assembly attribute
 * turns off parallel runs for every test class in this assembly. This matters because
 * DataCommandFactory.Instance is shared and some tests change its transaction state or connection
 * string. NewPet builds records that stay unsaved until Write. CountRows checks the outcome with
 * plain SQL through the fixture rather than through PetCrud.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using Norlania.BusinessLogic;
using Norlania.DataAccess;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Crypto;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataAccessTests
{
    public class DataAccessTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _db;
        /// <summary>
        /// xUnit creates a fresh instance per test, so each test gets its own PetCrud.
        /// </summary>
        private readonly PetCrud _crud = new PetCrud();

        public DataAccessTests(TestDatabase db)
        {
            _db = db;
            // Runs before every test. Among other things, it restores the connection string that
            // Factory_DatabaseFollowsANewConnectionString replaces.
            _db.Connect();
        }

        /// <summary>
        /// Without ownerId the owner is Guid.Empty. Nothing reaches the database until the record
        /// is written.
        /// </summary>
        private PetData NewPet(string name, Guid ownerId = default)
        {
            PetData pet = _crud.Create();
            pet.Name.Value = name;
            pet.OwnerId.Value = ownerId;
            return pet;
        }

        private long CountRows(Guid id)
        {
            // The id is passed as text in parameter @p0, the parameter naming that Raw uses for
            // its values.
            return Convert.ToInt64(_db.Raw("SELECT COUNT(*) FROM " + _db.Name + ".Pets WHERE PetsGUID = @p0", id.ToString()));
        }

        [Fact]
        public void CommandFactory_BuildsAndRunsSelectInsertUpdateDelete()
        {
            var factory = DataCommandFactory.Instance;
            var id = Guid.NewGuid();
            using (IDbInsertCommand insert = factory.GetInsertDataCommand())
            {
                insert.TableName = "Pets";
                insert.AddValue("PetsGUID", id);
                // The apostrophe in the value must survive the round trip, which the select below
                // confirms by reading back the same text.
                insert.AddValue("PetsNickname", "Tom's");
                insert.AddValue("PetsLegs", 4);
                insert.Execute();
            }
            using (IDbUpdateCommand update = factory.GetUpdateDataCommand())
            {
                update.TableName = "Pets";
                update.AddValue("PetsLegs", 3);
                // The where clause limits the update to this one row; the select below then
                // expects 3 legs.
                update.Where.AddWhere("PetsGUID", id);
                update.Execute();
            }
            using (IDbSelectCommand select = factory.GetSelectDataCommand())
            {
                select.TableName = "Pets";
                select.AddField("PetsNickname");
                select.AddField("PetsLegs");
                select.Where.AddWhere("PetsGUID", id);
                select.Execute();
                // Read must return true before any getter is used.
                Assert.True(select.Read());
                Assert.Equal("Tom's", select.GetString("PetsNickname"));
                Assert.Equal(3, select.GetInteger("PetsLegs"));
            }
            using (IDbDeleteCommand delete = factory.GetDeleteDataCommand())
            {
                delete.TableName = "Pets";
                delete.Where.AddWhere("PetsGUID", id);
                delete.Execute();
            }
            // The factory's delete removes the row itself, so the count drops to 0.
            // PetCrud.Delete, below, only marks the record.
            Assert.Equal(0, CountRows(id));
        }

        [Fact]
        public void Crud_CreatesReadsWritesAndSoftDeletes()
        {
            PetData pet = NewPet("Rex");
            pet.Legs.Value = 4;
            pet.Colour.Value = Colour.Black;
            _crud.Write(pet);
            // The id exists once the record is created and written, and it is used for every later
            // read.
            Guid id = pet.RecordInformation.Id;

            PetData read = _crud.Read(id);
            Assert.Equal("Rex", read.Name.Value);
            // The very instance that was written: the class constructor of Colour did not run again.
            Assert.Same(pet.Colour.Value, read.Colour.Value);
            read.Legs.Value = 3;
            _crud.Write(read);
            Assert.Equal(3, _crud.Read(id).Legs.Value);

            _crud.Delete(id);
            // The delete is soft: Read still returns the record, now flagged Deleted, while
            // ReadList leaves it out.
            Assert.True(_crud.Read(id).RecordInformation.Deleted);
            Assert.DoesNotContain(_crud.ReadList(), p => p.RecordInformation.Id == id);
            // The one DataNotFoundException that SolneTec catches.
            Assert.Throws<DataNotFoundException>(() => _crud.Read(Guid.NewGuid()));
        }

        [Fact]
        public void NestedTransaction_InnerRollbackThenOuterCommit_KeepsNothing()
        {
            var factory = DataCommandFactory.Instance;
            PetData outer = NewPet("Outer"), inner = NewPet("Inner");

            // Nested transaction: the inner rollback spoils the whole transaction. The outer
            // commit is then expected to throw RollbackNestedTransactionException, leave no
            // transaction open and keep neither the outer nor the inner row.
            factory.BeginTransaction();
            _crud.Write(outer);
            factory.BeginTransaction();
            _crud.Write(inner);
            factory.RollbackTransaction();
            Assert.Throws<RollbackNestedTransactionException>(() => factory.CommitTransaction());

            Assert.False(factory.InTransaction);
            Assert.Equal(0, CountRows(outer.RecordInformation.Id) + CountRows(inner.RecordInformation.Id));
        }

        [Fact]
        public void FailedCommit_ReleasesTheLostConnection()
        {
            var factory = DataCommandFactory.Instance;
            var transaction = factory.BeginTransaction();
            // KILL ends the server thread behind the transaction's connection, so the commit
            // fails. The next transaction must still commit, which shows the factory no longer
            // holds the dead connection.
            _db.Raw("KILL " + ((MySqlConnection)transaction.Connection).ServerThread);
            Assert.ThrowsAny<Exception>(() => factory.CommitTransaction());

            PetData pet = NewPet("Daisy");
            factory.BeginTransaction();
            _crud.Write(pet);
            factory.CommitTransaction();
            Assert.Equal(1, CountRows(pet.RecordInformation.Id));
        }

        [Fact]
        public void ReaderBesideAnOpenReaderInATransaction_ClosesItsConnection()
        {
            var factory = DataCommandFactory.Instance;
            // Clearing the pools closes idle pooled connections, so PROCESSLIST shows only
            // connections still in use. Comparing the count before and after shows that no extra
            // connection is left open.
            MySqlConnection.ClearAllPools();
            object before = _db.Raw("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE DB = @p0", _db.Name);

            factory.BeginTransaction();
            using (IDbSelectCommand outer = factory.GetSelectDataCommand())
            using (IDbSelectCommand inner = factory.GetSelectDataCommand())
            {
                // Two readers on the same table are open together inside one transaction. A MySQL
                // connection can carry only one open reader at a time, so the second reader needs
                // a connection beside the transaction's own.
                outer.TableName = inner.TableName = "Pets";
                outer.AddField("PetsGUID");
                inner.AddField("PetsGUID");
                outer.Execute();
                inner.Execute();
            }
            factory.CommitTransaction();

            MySqlConnection.ClearAllPools();
            Assert.Equal(before, _db.Raw("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE DB = @p0", _db.Name));
        }

        [Fact]
        public void OneToManyAndEntityList_SaveAndReload()
        {
            Guid owner = Guid.NewGuid();
            // A new PetsOfOwner for an owner reads that owner's pets, as the reloaded count of 2
            // shows. Save writes what was added.
            var pets = new PetsOfOwner(_crud, owner);
            pets.Add(NewPet("Tom", owner));
            pets.Add(NewPet("Jerry", owner));
            pets.Save();

            var reloaded = new PetsOfOwner(_crud, owner);
            Assert.Equal(2, reloaded.Count);
            // Removing through the list and saving is expected to leave only the other pet
            // visible.
            reloaded.RemoveAll(p => p.Name.Value == "Tom");
            reloaded.Save();

            var list = new PetList(_crud);
            using (IDbSelectCommand select = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                select.TableName = _crud.TableName;
                // The select is built by hand from PetCrud's field setters. The PetsIsDeleted
                // filter leaves out records marked as deleted.
                _crud.SetRecordInformationFields(select);
                _crud.SetDataFields(select);
                select.Where.AddWhere("PetsOwnerGUID", owner);
                select.Where.AddWhere("PetsIsDeleted", false);
                list.ReadList(select);
            }
            Assert.Equal(new[] { "Jerry" }, list.Select(p => p.Name));
        }

        [Fact]
        public void OneToMany_NewRecordAddedAgainAfterRemoveAll_IsStored()
        {
            Guid owner = Guid.NewGuid();
            var pets = new PetsOfOwner(_crud, owner);
            PetData pet = NewPet("Tom", owner);
            pets.Add(pet);
            // Adding the same new record, removing all, then adding it again must still store it
            // exactly once.
            pets.RemoveAll();
            pets.Add(pet);
            pets.Save();

            Assert.Equal(1, CountRows(pet.RecordInformation.Id));
        }

        [Fact]
        public void DataValidation_CollectsMessagesAtTheHighestSeverity()
        {
            var validation = new DataValidation();
            validation.AddMessage("Let op.", DataValidationEnumeration.DataWarning);
            var tooLong = new DataValidation();
            // An 81-character name is expected to fail the maximum-length check.
            tooLong.ValidateMaxLength(_crud, NewPet(new string('x', 81)));
            validation.AddDataValidation(tooLong);
            validation.AddMessage("Toch doorgaan?", DataValidationEnumeration.DataWarning);

            // The validation keeps the highest severity it collects: warning, then invalid, then
            // warning gives DataInvalid. The three messages are the first warning, the one length
            // message from tooLong, and the second warning.
            Assert.Equal(DataValidationEnumeration.DataInvalid, validation.Validation);
            Assert.Equal(3, validation.MessageCount);
            // No continue question is shown once the result is invalid.
            Assert.False(validation.ShowDoYouWantToContinueQuestion);
            // Nothing to show: no dialog, and saving may go on.
            Assert.True(new DataValidation().ShowMessages());
        }

        [Fact]
        public void DecryptAllStrings_RewritesEncryptedText()
        {
            PetData pet = NewPet("Felix");
            _crud.Write(pet);
            // The encrypted form is written straight into the column, bypassing PetCrud, so
            // DecryptAllStrings has something to rewrite.
            _db.Raw("UPDATE " + _db.Name + ".Pets SET PetsNickname = @p0 WHERE PetsGUID = @p1",
                new StringEncryption().Encrypt("Felix"), pet.RecordInformation.Id.ToString());

            _crud.DecryptAllStrings();

            Assert.Equal("Felix", _db.Raw("SELECT PetsNickname FROM " + _db.Name + ".Pets WHERE PetsGUID = @p0", pet.RecordInformation.Id.ToString()));
        }

        [Fact]
        public void Where_TakesGuidsInAnObjectArray()
        {
            var where = new WhereClause();
            where.AddWhere("PetsOwnerGUID", new object[] { Guid.Empty });
            // Guid.Empty inside an object array is expected to become an IS NULL test.
            Assert.Contains("PetsOwnerGUID IS NULL", where.ToString());
        }

        [Fact]
        public void SelectCommand_TextFollowsWhatIsAddedAfterItWasRead()
        {
            using (IDbSelectCommand select = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                select.TableName = "Pets";
                select.AddField("PetsNickname");
                // CommandText is read before more fields are added. The assertions below show it
                // is rebuilt each time it is read.
                Assert.DoesNotContain("MoreLegs", select.CommandText);

                select.AddFieldAs("PetsLegs + 1", "MoreLegs");
                Assert.EndsWith("AS MoreLegs FROM Pets", select.CommandText);
                select.Top = 1;
                // Setting Top adds a LIMIT clause after the table name.
                Assert.EndsWith("FROM Pets LIMIT 1", select.CommandText.Trim());
            }
        }

        [Fact]
        public void SelectStatement_FunctionWithSeveralArgumentsKeepsTheColumnsAfterIt()
        {
            var id = Guid.NewGuid();
            // PetsOwnerGUID is left out, so IFNULL falls back to PetsGUID and Owner equals the id.
            _db.Raw("INSERT INTO " + _db.Name + ".Pets (PetsGUID, PetsNickname, PetsLegs) VALUES (@p0, 'Rex', 4)", id.ToString());
            using (IDbSelectCommand select = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                // The comma inside IFNULL must not be taken as the end of a column, or PetsLegs
                // would not be found.
                select.Execute("SELECT IFNULL(PetsOwnerGUID, PetsGUID) AS Owner, PetsLegs FROM Pets WHERE PetsGUID = '" + id + "'");
                Assert.True(select.Read());
                Assert.Equal(id, select.GetGuid("Owner"));
                Assert.Equal(4, select.GetInteger("PetsLegs"));
            }
        }

        [Fact]
        public void Factory_DatabaseFollowsANewConnectionString()
        {
            var factory = DataCommandFactory.Instance;
            Assert.Equal(_db.Name, factory.Database);
            // Database is taken from the new connection string. The constructor sets the fixture's
            // string again before the next test.
            factory.SetMySqlConnectionString("Server=127.0.0.1;Database=other");
            Assert.Equal("other", factory.Database);
        }
    }
}
