/*
 * Loads the client rows shown in a grid and returns them keyed by client id, either as a full
 * first load or as an update holding only clients touched since lastQueryTime. All queries run
 * inside one transaction that is opened before the try block and committed in its finally block.
 * On an update run, a temporary table first collects the ids of clients whose own row or related
 * rows changed, and a distinct select over that table limits every later query. The client query
 * fills the dictionary first, and the tag, contact information, contact person, address and extra
 * field queries then attach child data only to ids already in it. That makes the order of the
 * queries matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataGridReaders.Dto;
using SolneTec.DatabaseLayer.DataGridReaders.Infrastructure;
using SolneTec.DatabaseLayer.DataGridReaders.RowData;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataGridReaders
{
	/// <summary>
	/// Keeps no fields, so each GetData call builds its result from scratch.
	/// </summary>
	public class ClientsGridReader : IDataGridReader<ClientRowData>
	{
		/// <summary>
		/// The filter is used only on a first run and may be null there. lastQueryTime matters only
		/// when updateRun is true. Each call returns a new dictionary.
		/// </summary>
		public IDictionary<Guid, ClientRowData> GetData(bool updateRun, DateTime lastQueryTime, Norlania.DataAccess.AbstractClasses.IDataFilter filter)
		{
            // Converted once to a SQL literal, then concatenated into each of the six
            // temporary-table selects below.
            var lastQueryTimeAsSqlString = DataCommandFactory.Instance.ConvertToSqlValue(lastQueryTime, true);
			var clients = new Dictionary<Guid, ClientRowData>();

			// Declared outside the try so the finally block can reach it. Both stay null on a
			// first run, which is why the finally block uses null-conditional calls.
			IDbSelectCommand clientIdsThatIsModifiedCommand = null;
			CreateTemporaryTable temporaryTable = null;
			// Begun before the try, so the finally block's commit pairs with it on every path out
			// of the body.
			DataCommandFactory.Instance.BeginTransaction();
			try
			{
                // clear cached max lengths
                ClientCrud.Instance.InitializeMaxLengths();
                // The remaining crud singletons are reset in the same way before any data is read.
                ContactInformationCrud.Instance.InitializeMaxLengths();
                ContactPersonCrud.Instance.InitializeMaxLengths();
                ClientTagCrud.Instance.InitializeMaxLengths();
                ExtraFieldCrud.Instance.InitializeMaxLengths();
                ExtraFieldValueCrud.Instance.InitializeMaxLengths();
                ClientCategoryCrud.Instance.InitializeMaxLengths();

				// Update run: gather the ids of every client with a change at or after
				// lastQueryTime into one table, so the later queries need no multi-table change
				// checks.
				if (updateRun)
				{
                    // Find all clients that have information that have been modified since lastQueryTime.
                    // Since it's a temporary table, the client id is the only data we need.
					temporaryTable = DataCommandFactory.Instance.GetCreateTemporaryTableCommand();
					// The same name is reused below as the source table of
					// clientIdsThatIsModifiedCommand.
					temporaryTable.TableName = "LastModifiedClients";
					// The table has one Guid column, and each select added below yields exactly
					// one id column to fill it.
					temporaryTable.Fields.Add(new CreateTemporaryTable.FieldAndType { FieldName = "ClientId", DataType = TypeOf.Guid });
					// get all clients that have been added or modified since lastQueryTime
					temporaryTable.SelectStatements.Add("SELECT ClientsGUID FROM Clients WHERE ClientsLastModifiedTime>=" + lastQueryTimeAsSqlString);

					// get all clients with data that have been added or modified since lastQueryTime
                    temporaryTable.SelectStatements.Add("SELECT ContactInformationClientGUID FROM ContactInformation WHERE ContactInformationLastModifiedTime>=" + lastQueryTimeAsSqlString);
					// A changed contact person marks its owning client as modified, even if the
					// client row itself is unchanged.
					temporaryTable.SelectStatements.Add("SELECT ContactPersonsClientGUID FROM ContactPersons WHERE ContactPersonsLastModifiedTime>=" + lastQueryTimeAsSqlString);
					// The same rule applies to extra addresses.
					temporaryTable.SelectStatements.Add("SELECT ExtraAddressesClientGUID FROM ExtraAddresses WHERE ExtraAddressesLastModifiedTime>=" + lastQueryTimeAsSqlString);
					// Entity ids here are not limited to clients. An id that is not a client
					// matches no ClientsGUID in the where-in clauses below, so it adds no rows.
					temporaryTable.SelectStatements.Add("SELECT ExtraFieldValuesEntityGUID FROM ExtraFieldValues WHERE ExtraFieldValuesLastModifiedTime>=" + lastQueryTimeAsSqlString);
					// Tag link changes count as client changes too.
					temporaryTable.SelectStatements.Add("SELECT ClientTagsClientGUID FROM ClientTags WHERE ClientTagsLastModifiedTime>=" + lastQueryTimeAsSqlString);

					// Must run before any command that reads LastModifiedClients executes, because
					// they query this table.
					temporaryTable.Execute();

					// select command used later... we select from temporary table instead of a full select that has upto 5 left joins
					clientIdsThatIsModifiedCommand = DataCommandFactory.Instance.GetSelectDataCommand();
					// One client can appear several times. For example, a changed client row plus
					// two changed contact persons gives three rows with the same id, which
					// Distinct reduces to one.
					clientIdsThatIsModifiedCommand.Distinct = true;
					clientIdsThatIsModifiedCommand.TableName = temporaryTable.TableName;
					// First() is ClientId, the only field added above.
					clientIdsThatIsModifiedCommand.AddField(temporaryTable.Fields.First().FieldName);
				}

				#region select clients
				// The using block disposes the command and its reader before the child queries
				// start.
				using (var clientCommand = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					clientCommand.TableName = "Clients"; // in "Clients" table

					// client base data
					clientCommand.AddField("ClientsGUID");
					clientCommand.AddField("ClientsSocialSecurityNumber");
					clientCommand.AddField("ClientsNumber");
                    clientCommand.AddField("ClientsAlienNumber");
					clientCommand.AddField("ClientsType");
					clientCommand.AddField("ClientsCompanyNamePrefix");
					clientCommand.AddField("ClientsCompanyName");
					clientCommand.AddField("ClientsFirstName");
					clientCommand.AddField("ClientsLastname");
					clientCommand.AddField("ClientsInitials");
					clientCommand.AddField("ClientsLastnamePrefix");
					clientCommand.AddField("ClientsSendPdfInvoice");
                    clientCommand.AddField("ClientsUseEconnect");
                    clientCommand.AddField("ClientsUseLedes");
					clientCommand.AddField("ClientsBillingEmailAddress");
					clientCommand.AddField("ClientsBillingCCEmailAddress");
					clientCommand.AddField("ClientsBillingBCCEmailAddress");
                    clientCommand.AddField("ClientsEconnectRecipient");
					clientCommand.AddField("ClientsAddress");
					clientCommand.AddField("ClientsHouseNumber");
					clientCommand.AddField("ClientsPostalCode");
					clientCommand.AddField("ClientsCountry");
					clientCommand.AddField("ClientsCity");

					// should be used to determine row status - "toBeDeleted" is determined by the calling database layer
					clientCommand.AddField("ClientsIsDeleted");

					// has memo
					clientCommand.AddHasDataAs("ClientsMemo", nameof(ClientRowData.HasMemo));

					#region where clauses
					// Update run: deleted clients are deliberately not excluded, so that they can
					// come back with RowStatus.Delete.
					if (updateRun)
					{
						// IDataFilter filters are not applied if this is an update run... the client already exists in the current view (@grid.DataTable)
						// we only give it a new status
						
						// only select clients that have been modified... select from temporary table
						// we don't do client joins in this select!
						clientCommand.Where.AddWhereIn("ClientsGUID", clientIdsThatIsModifiedCommand);
					}
					else
					{
						// first run... skip deleted clients and apply the filter
						clientCommand.Where.AddWhere("ClientsIsDeleted", false);

						// On a first run with a null filter, every non-deleted client is loaded.
						filter?.SetWhereClauses(clientCommand);
					}
					#endregion

					clientCommand.Execute();

					#region read data
					while (clientCommand.Read())
					{
						var clientRow = new ClientRowData();

						// base data
						clientRow.Id = clientCommand.GetGuid("ClientsGUID");
						clientRow.SocialSecurityNumber = clientCommand.GetString("ClientsSocialSecurityNumber");
						clientRow.DebtorNumber = clientCommand.GetString("ClientsNumber");
                        clientRow.AlienNumber = clientCommand.GetString("ClientsAlienNumber");
						// Read by the alias given to AddHasDataAs rather than by a column name, so
						// the two strings must match.
						clientRow.HasMemo = clientCommand.GetBoolean(nameof(clientRow.HasMemo));
						// The stored integer is cast directly to ClientType.
						clientRow.ClientType = (ClientType)clientCommand.GetInteger("ClientsType");
						clientRow.CompanyName = clientCommand.GetString("ClientsCompanyName");
						clientRow.CompanyNamePrefix = clientCommand.GetString("ClientsCompanyNamePrefix");
						clientRow.LastName = clientCommand.GetString("ClientsLastname");
						clientRow.Initials = clientCommand.GetString("ClientsInitials");
						clientRow.LastNamePrefix = clientCommand.GetString("ClientsLastnamePrefix");
						clientRow.SendPdfInvoice = clientCommand.GetBoolean("ClientsSendPdfInvoice");
                        clientRow.UseEconnect = clientCommand.GetBoolean("ClientsUseEconnect");
                        clientRow.UseLedes = clientCommand.GetBoolean("ClientsUseLedes");
						clientRow.BillingEmailAddress = clientCommand.GetString("ClientsBillingEmailAddress");
						clientRow.BillingCCEmailAddress = clientCommand.GetString("ClientsBillingCCEmailAddress");
						clientRow.BillingBCCEmailAddress = clientCommand.GetString("ClientsBillingBCCEmailAddress");
						clientRow.FirstName = clientCommand.GetString("ClientsFirstName");
                        clientRow.EconnectRecipient = clientCommand.GetString("ClientsEconnectRecipient");
                        clientRow.Street = clientCommand.GetString("ClientsAddress");
						clientRow.PostalCode = clientCommand.GetString("ClientsPostalCode");
						clientRow.HouseNumber = clientCommand.GetString("ClientsHouseNumber");
						clientRow.Country = clientCommand.GetString("ClientsCountry");
						clientRow.City = clientCommand.GetString("ClientsCity");
                        // Only update runs can return deleted clients, so first runs always yield
                        // AddOrUpdate rows.
                        clientRow.RowStatus = updateRun && clientCommand.GetBoolean("ClientsIsDeleted") ? RowStatus.Delete : RowStatus.AddOrUpdate;
						// Dictionary.Add throws if the same id is returned twice.
						clients.Add(clientRow.Id, clientRow);
					}
					#endregion
				}
				#endregion

				#region client tags

                using (var tagsCommand = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					// Listing three tables gives an implicit join. The raw expressions at the
					// first and third where clauses below are its join conditions.
					tagsCommand.TableName = "Clients, Tags, ClientTags"; // in "Clients, Tags, ClientTags" tables
					tagsCommand.AddField("ClientTagsClientGUID");
					tagsCommand.AddField("TagsCode");

					tagsCommand.Where.AddWhere("ClientTagsTagGUID=TagsGUID");
					tagsCommand.Where.AddWhere("ClientTagsIsDeleted", false);
					tagsCommand.Where.AddWhere("ClientTagsClientGUID=ClientsGUID");
					// Every child query requires a non-deleted client. A client read as deleted on
					// an update run therefore keeps empty child lists.
					tagsCommand.Where.AddWhere("ClientsIsDeleted", false); // where client status is ok
                    
					tagsCommand.Where.AddWhere("TagsIsDeleted", false); // where status is ok
					// Only tags marked as available for relations are shown.
					tagsCommand.Where.AddWhere("TagsAvailableForRelations", true);

					// Update runs apply the modified-id subquery instead of the filter, matching
					// the client query above.
					if (updateRun)
					{
						// only select tags from modified clients
						tagsCommand.Where.AddWhereIn("ClientsGUID", clientIdsThatIsModifiedCommand);
					}
					else if (filter != null)
					{
						// tags can not be filtered with regard to search on client number, company name and so... so it's not included in the where clause builder
						// but for completeness, we use it here
						filter.SetWhereClauses(tagsCommand);
					}

					tagsCommand.Execute();
					while (tagsCommand.Read())
					{
						var client = tagsCommand.GetGuid("ClientTagsClientGUID");
						// Rows for clients that the client query did not load are skipped, so
						// child data never creates a dictionary entry.
						if (clients.ContainsKey(client))
						{
							var tagItem = tagsCommand.GetString("TagsCode");

							// The same code can be added more than once. ClientRowData.TagsString
							// removes duplicates when it displays them.
							clients[client].Tags.Add(tagItem);
						}
					}
				}
				#endregion

				#region client contact information
                using (var contactInformationCommand = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					// This uses the same implicit-join pattern as the tags query.
					contactInformationCommand.TableName = "Clients, ContactInformation"; // in "Clients, ContactInformation" tables
					contactInformationCommand.AddField("ContactInformationClientGUID");
					contactInformationCommand.AddField("ContactInformationType");
					contactInformationCommand.AddField("ContactInformationData");

					contactInformationCommand.Where.AddWhere("ContactInformationClientGUID = ClientsGUID");
					contactInformationCommand.Where.AddWhere("ClientsIsDeleted", false);
					contactInformationCommand.Where.AddWhere("ContactInformationIsDeleted", false);

					if (updateRun)
					{
						// only select contact information from modified clients
						contactInformationCommand.Where.AddWhereIn("ClientsGUID", clientIdsThatIsModifiedCommand);
					}
					else if (filter != null)
					{
						filter.SetWhereClauses(contactInformationCommand);
					}

					contactInformationCommand.Execute();
					while (contactInformationCommand.Read())
					{
						var client = contactInformationCommand.GetGuid("ContactInformationClientGUID");
						if (clients.ContainsKey(client))
						{
							var data = new ContactInformationDto
							{
								Data = contactInformationCommand.GetString("ContactInformationData"),
								ContactInformationType = (ContactInformationTypeEnumeration)(byte)contactInformationCommand.GetInteger("ContactInformationType")
							};

                            // Skipping empty data keeps blank lines out of PhoneNumbers and
                            // EmailAddresses.
                            if (!string.IsNullOrEmpty(data.Data)) // this does not happen... but since we want phone numbers here, we still test for it 
                            {
                                clients[client].ClientContactInformation.Add(data);
                            }
						}
					}
				}
				#endregion

				#region contact persons
                // Contact persons are added in the order the query returns them, and no ordering
                // is set here. CompanyWithManyContacts lists them in that same order.
                using (var contactPersonsCommand = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					contactPersonsCommand.TableName = "Clients, ContactPersons"; // in "Clients, ContactPersons" tables
					contactPersonsCommand.AddField("ContactPersonsClientGUID");
					contactPersonsCommand.AddField("ContactPersonsBusinessUnit");
					contactPersonsCommand.AddField("ContactPersonsLastname");
					contactPersonsCommand.AddField("ContactPersonsFirstName");
					contactPersonsCommand.AddField("ContactPersonsInitials");
					contactPersonsCommand.AddField("ContactPersonsLastnamePrefix");

					contactPersonsCommand.Where.AddWhere("ContactPersonsClientGUID = ClientsGUID");
					contactPersonsCommand.Where.AddWhere("ContactPersonsIsDeleted", false);
					contactPersonsCommand.Where.AddWhere("ClientsIsDeleted", false);

					if (updateRun)
					{
						// only select contact persons from modified clients
						contactPersonsCommand.Where.AddWhereIn("ClientsGUID", clientIdsThatIsModifiedCommand);
					}
					else if (filter != null)
					{
						filter.SetWhereClauses(contactPersonsCommand);
					}

					contactPersonsCommand.Execute();
					while (contactPersonsCommand.Read())
					{
						var client = contactPersonsCommand.GetGuid("ContactPersonsClientGUID");
						if (clients.ContainsKey(client))
						{
							var contactPersonDto = new ContactPersonDto
							{
								BusinessUnit = contactPersonsCommand.GetString("ContactPersonsBusinessUnit"),
								LastNamePrefix = contactPersonsCommand.GetString("ContactPersonsLastnamePrefix"),
								Initials = contactPersonsCommand.GetString("ContactPersonsInitials"),
								LastName = contactPersonsCommand.GetString("ContactPersonsLastname"),
								FirstName = contactPersonsCommand.GetString("ContactPersonsFirstName")
							};

							// A client can collect any number of contact persons, including none.
							clients[client].ContactPersons.Add(contactPersonDto);
						}
					}
				}
				#endregion

				#region extra addresses

				// Street, house number, postal code, city and country are read for each extra
				// address. State is left unset here.
				using (var addressesCommand = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					addressesCommand.TableName = "Clients, ExtraAddresses"; // in "Clients, ExtraAddresses" tables
					addressesCommand.AddField("ExtraAddressesClientGUID");
					addressesCommand.AddField("ExtraAddressesCity");
					addressesCommand.AddField("ExtraAddressesCountry");
					addressesCommand.AddField("ExtraAddressesHouseNumber");
					addressesCommand.AddField("ExtraAddressesPostalCode");
					addressesCommand.AddField("ExtraAddressesAddress");

					addressesCommand.Where.AddWhere("ExtraAddressesClientGUID = ClientsGUID");
					addressesCommand.Where.AddWhere("ClientsIsDeleted", false);
					addressesCommand.Where.AddWhere("ExtraAddressesIsDeleted", false);

					if (updateRun)
					{
						// only select addresses from modified clients
						addressesCommand.Where.AddWhereIn("ClientsGUID", clientIdsThatIsModifiedCommand);
					}
					else if (filter != null)
					{
						filter.SetWhereClauses(addressesCommand);
					}

					addressesCommand.Execute();
					while (addressesCommand.Read())
					{
						var client = addressesCommand.GetGuid("ExtraAddressesClientGUID");
						if (clients.ContainsKey(client))
						{
							// ExtraAddressesAddress becomes StreetName, matching how the client's
							// own address maps to Street.
							var extraAddress = new ExtraAddressDto
                                                   {
                                                       City = addressesCommand.GetString("ExtraAddressesCity"),
                                                       Country = addressesCommand.GetString("ExtraAddressesCountry"),
                                                       HouseNumber = addressesCommand.GetString("ExtraAddressesHouseNumber"),
                                                       PostalCode = addressesCommand.GetString("ExtraAddressesPostalCode"), 
                                                       StreetName = addressesCommand.GetString("ExtraAddressesAddress")
                                                   };

							clients[client].ExtraAddresses.Add(extraAddress);
						}
					}
				}
				#endregion

                #region extra fields
                using (var extraFieldsCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    // Unlike the other child queries, this one uses explicit inner joins from the
                    // values table. A value is only read if its extra field and its entity client
                    // both exist.
                    extraFieldsCommand.TableName = "ExtraFieldValues";
                    
                    // join extra fields, we need to check field status and that available for is Client
                    extraFieldsCommand.AddInnerJoin("ExtraFields", "ExtraFieldValuesFieldGUID", "ExtraFieldsGUID", false);

                    // we join client, used to check client status
                    extraFieldsCommand.AddInnerJoin("Clients", "ExtraFieldValuesEntityGUID", "ClientsGUID", false);

                    extraFieldsCommand.AddField("ExtraFieldValuesEntityGUID");
                    extraFieldsCommand.AddField("ExtraFieldValuesFieldGUID");
                    extraFieldsCommand.AddField("ExtraFieldValuesValue");

                    // only values and fields that are not deleted, and fields available for clients
                    extraFieldsCommand.Where.AddWhere("ExtraFieldValuesIsDeleted", false);
                    extraFieldsCommand.Where.AddWhere("ExtraFieldsIsDeleted", false);
                    // Restricts values to fields available for clients. Unlike the other child
                    // queries, no ClientsIsDeleted condition is added. Values of deleted clients
                    // are still dropped unless their id is in the dictionary.
                    extraFieldsCommand.Where.AddWhere("ExtraFieldsAvailableFor", "Clients");

                    if (updateRun)
                    {
                        // only select extra field values from modified clients
                        extraFieldsCommand.Where.AddWhereIn("ClientsGUID", clientIdsThatIsModifiedCommand);
                    }
                    else if (filter != null)
                    {
                        // The filter is applied to this joined command in the same way as to the
                        // others.
                        filter.SetWhereClauses(extraFieldsCommand);
                    }

                    extraFieldsCommand.Execute();
                    while (extraFieldsCommand.Read())
                    {
                        var client = extraFieldsCommand.GetGuid("ExtraFieldValuesEntityGUID");
                        if (clients.ContainsKey(client))
                        {
                            var fieldId = extraFieldsCommand.GetGuid("ExtraFieldValuesFieldGUID");
                            var value = extraFieldsCommand.GetString("ExtraFieldValuesValue");

                            // The values are keyed by field id. A second value for the same field
                            // on one client would make Dictionary.Add throw.
                            clients[client].ExtraFieldValues.Add(fieldId, value);
                        }
                    }
                }
                #endregion


                // set visible status...
                ReaderTools.FixVisibleStatus(filter, "Clients", clients);

                // The finally block still runs before the caller receives the dictionary, so the
                // table is dropped and the transaction committed first.
                return clients;
			}
			finally
			{
				// DROP TEMPORARY TABLE IF IT EXISTS... it may or may not exist here...
				temporaryTable?.Drop();

				// Committed after the drop, so the drop takes place inside the same transaction.
				DataCommandFactory.Instance.CommitTransaction();
				// Disposed last. It is null on first runs.
				clientIdsThatIsModifiedCommand?.Dispose();
			}
		}
	}
}
