/*
 * Loads the clients not marked deleted that match an optional ClientFilter, then attaches their
 * contact information, extra addresses, tags and, when extra fields are defined, extra field
 * values. Contact information and extra addresses are each read by joining to the Clients table
 * with the same filter, so they cover the same client set. Rows are matched to clients through a
 * dictionary keyed by client id, and its values are returned.
 */
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using Norlania.Library.DataStructure;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    public static class ClientWithContactInformationReader
    {
        public static ICollection<Client> ReadQuery(ClientFilter filter)
        {
            var clients = new Dictionary<Guid, Client>();
            Dictionary<Guid, Tag> tags = new Dictionary<Guid, Tag>();

            using (IDbSelectCommand readClientCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                readClientCommand.TableName = ClientCrud.Instance.TableName;
                ClientCrud.Instance.SetRecordInformationFields(readClientCommand);
                ClientCrud.Instance.SetDataFields(readClientCommand);
                readClientCommand.Where.AddWhere(ClientCrud.Instance.TableName + "IsDeleted", 0);
                
                // A null filter keeps only the not-deleted condition.
                if (filter != null) filter.SetWhereClauses(readClientCommand);

                readClientCommand.Execute();

                while (ClientCrud.Instance.ReadFromSelectCommand(readClientCommand, out var clientData))
                {
                    var client = new Client(clientData);
                    // Every client gets these calls with null, including clients that later
                    // receive no contact or address rows.
                    client.AddContactInformationFromQuery(null);
                    client.AddExtraAddressFromQuery(null);
                    clients.Add(clientData.RecordInformation.Id, client);
                }
            }

            using (IDbSelectCommand readContactInformationCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                // The Clients table is listed beside ContactInformation so that the join condition
                // below and the ClientFilter's where clauses, which refer to client columns, can
                // apply to these rows.
                readContactInformationCommand.TableName = ContactInformationCrud.Instance.TableName + ", " + ClientCrud.Instance.TableName;
                ContactInformationCrud.Instance.SetRecordInformationFields(readContactInformationCommand);
                ContactInformationCrud.Instance.SetDataFields(readContactInformationCommand);
                readContactInformationCommand.Where.AddWhere("ContactInformationClientGUID=ClientsGUID");
                readContactInformationCommand.Where.AddWhere(ClientCrud.Instance.TableName + "IsDeleted", 0);
                // Both tables are checked, so contact rows of deleted clients and deleted contact
                // rows are both left out.
                readContactInformationCommand.Where.AddWhere(ContactInformationCrud.Instance.TableName + "IsDeleted", 0);
                if (filter != null) filter.SetWhereClauses(readContactInformationCommand);

                readContactInformationCommand.Execute();

                while (ContactInformationCrud.Instance.ReadFromSelectCommand(readContactInformationCommand, out var contactInformationData))
                {
                    Client client = null;
                    // Contact rows whose client is not in the dictionary are ignored.
                    if (clients.TryGetValue(contactInformationData.ClientId.Value, out client))
                    {
                        client.AddContactInformationFromQuery(contactInformationData);
                    }                    
                }
            }

            using (IDbSelectCommand readExtraAddressCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                // Built the same way as the contact information read: joined to Clients, with both
                // deleted flags checked and the same filter applied.
                readExtraAddressCommand.TableName = ExtraAddressCrud.Instance.TableName + ", " + ClientCrud.Instance.TableName;
                ExtraAddressCrud.Instance.SetRecordInformationFields(readExtraAddressCommand);
                ExtraAddressCrud.Instance.SetDataFields(readExtraAddressCommand);
                readExtraAddressCommand.Where.AddWhere("ExtraAddressesClientGUID=ClientsGUID");
                readExtraAddressCommand.Where.AddWhere(ClientCrud.Instance.TableName + "IsDeleted", 0);
                readExtraAddressCommand.Where.AddWhere(ExtraAddressCrud.Instance.TableName + "IsDeleted", 0);
                if (filter != null) filter.SetWhereClauses(readExtraAddressCommand);

                readExtraAddressCommand.Execute();

                while (ExtraAddressCrud.Instance.ReadFromSelectCommand(readExtraAddressCommand, out var extraAddressData))
                {
                    Client client;
                    if (clients.TryGetValue(extraAddressData.ClientId.Value, out client))
                    {
                        client.AddExtraAddressFromQuery(extraAddressData);
                    }
                }
            }

            // Get Tags of all Clients
            SetTagProperties.SetTags("Client", clients);

            // When no client extra fields exist, this step is skipped and ExtraFieldValues is not
            // set by this method.
            if (ClientLogic.ExtraFieldsExists)
            {
                MatrixDictionary<Guid, Guid, string> matrixExtraFieldValues = new MatrixDictionary<Guid, Guid, string>();

                using (IDbSelectCommand readCustomFieldValuesCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    string entityTableName = ExtraFieldValueCrud.Instance.TableName;

                    readCustomFieldValuesCommand.TableName = entityTableName;
                    readCustomFieldValuesCommand.AddField(entityTableName + "EntityGUID");
                    readCustomFieldValuesCommand.AddField(entityTableName + "FieldGUID");
                    readCustomFieldValuesCommand.AddField(entityTableName + "Value");
                    readCustomFieldValuesCommand.Where.AddWhere(entityTableName + "IsDeleted", false);
                    // Only values for the clients loaded above are read, by passing the
                    // dictionary's keys as the list of allowed entity GUIDs.
                    readCustomFieldValuesCommand.Where.AddWhere(entityTableName + "EntityGUID", clients.Keys);
                    readCustomFieldValuesCommand.Execute();

                    while (readCustomFieldValuesCommand.Read())
                    {
                        Guid entityId = readCustomFieldValuesCommand.GetGuid(entityTableName + "EntityGUID");
                        Guid extraFieldId = readCustomFieldValuesCommand.GetGuid(entityTableName + "FieldGUID");
                        string value = readCustomFieldValuesCommand.GetString(entityTableName + "Value");

                        matrixExtraFieldValues.Put(entityId, extraFieldId, value);
                    }
                }

                // Put into Client
                foreach (Client client in clients.Values)
                {
                    // Each client gets an entry for every field in ClientLogic.ExtraFields, with
                    // an empty string where no value was stored. Values for other fields are
                    // dropped.
                    Dictionary<ExtraField, string> extraFieldValues = new Dictionary<ExtraField, string>();
                    foreach (ExtraField extraField in ClientLogic.ExtraFields)
                    {
                        string value = matrixExtraFieldValues.Get(client.Id, extraField.Id);

                        if (value == null)
                            value = String.Empty;

                        extraFieldValues.Add(extraField, value);
                    }

                    client.ExtraFieldValues = extraFieldValues;
                }
            }

            // The clients come back as the dictionary's value collection, one per client id.
            return clients.Values;
        }
    }
}
