/*
 * Fills the Tags string of already-loaded business objects from the tag relationship table for
 * their type. The object type picks the tag crud and the id column; the non-deleted relationship
 * rows, sorted by object id, are walked once. Codes of consecutive rows with the same object id
 * are joined with ", " and written to that object when the id changes and once more after the last
 * row. Only tags listed as available for the type add a code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
	internal static class SetTagProperties
    {
		/// <summary>
		/// businessObjects must be keyed by Guid object id; ids not in it are skipped, and objects
		/// without relationship rows keep their current Tags.
		/// </summary>
		public static void SetTags(string objectType, System.Collections.IDictionary businessObjects)
		{
		    // Id column suffix, e.g. "Case" gives "CaseGUID"; both invoice types override it with
		    // "InvoiceGUID".
		    string objectIdName = objectType + "GUID";
			ICrud crudService;
            // Yields null when the id is absent or the stored object is not ITaggable, so such
            // entries are skipped rather than failing.
            Func<System.Collections.IDictionary, Guid, ITaggable> GetObject = (dictionary, tagId) =>
		                                                                      {
		                                                                          if (dictionary.Contains(tagId))
		                                                                          {
		                                                                              return dictionary[tagId] as ITaggable;
		                                                                          }
		                                                                          return null;
		                                                                      };

		    // Any other string throws ArgumentException before a query runs.
		    switch (objectType)
			{
				case "Client":
					crudService = ClientTagCrud.Instance;
					break;
				case "Case":
					crudService = CaseTagCrud.Instance;
					break;
				case "Activity":
					crudService = ActivityTagCrud.Instance;
					break;
				case "Disbursement":
					crudService = DisbursementTagCrud.Instance;
					break;
				case "Invoice":
				case "FinalInvoice":
					crudService = InvoiceTagCrud.Instance;
                    objectIdName = "InvoiceGUID";
					break;
				case "Reminder":
					crudService = ReminderTagCrud.Instance;
					break;
				case "Deadline":
					crudService = DeadlineTagCrud.Instance;
					break;
				default:
					throw new ArgumentException("objectType has an invalid value");
			}
            
		    // Tag id to Tag lookup for this type; Add throws if the list repeats an id.
		    Dictionary<Guid, Tag> availableTags = new Dictionary<Guid, Tag>();
            foreach (Tag tag in TagList.GetAvailableTagsForObject(objectType))
            {
                availableTags.Add(tag.Id, tag);
            }
            
		    // Guid.Empty in currentId means no row has been read yet; tags and separator gather
		    // the codes for the current id.
		    Guid currentId = Guid.Empty;
            IData data = null;
		    string tags = String.Empty;
		    string separator = String.Empty;

            using (var dataCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand())
	        {
			    dataCommand.TableName = crudService.TableName;

                // Setting up recordinformation of the crud
				crudService.SetRecordInformationFields(dataCommand);
  
			    // Setting up the data fields
				crudService.SetDataFields(dataCommand);

                // Setting the filter
                dataCommand.Where.AddWhere( crudService.TableName + "IsDeleted", false);

                // Order by on GUID to assure correct behavior
                dataCommand.AddOrderByField(crudService.TableName + objectIdName);

                // Then execute and let the data access handle everything
                dataCommand.Execute();

                // Reading the data until we can't read it no more
                while (crudService.ReadFromSelectCommand(dataCommand, out data))
                {
                    // The ORDER BY on table name plus id column keeps each object's rows adjacent;
                    // without it an object's codes would split into runs and only the last run
                    // would remain.
                    ITagRelationshipData tagRelationshipData = data as ITagRelationshipData;

                    // Id changed: write the gathered codes to the previous object and reset.
                    // Example: rows A/t1, A/t2, B/t3 give A "C1, C2" when B's row arrives.
                    if (currentId != Guid.Empty && currentId != tagRelationshipData.ObjectId.Value)
                    {
                        ITaggable businessObject = GetObject(businessObjects, currentId);
                        if (businessObject != null)
                        {
                            businessObject.Tags = tags;
                        }
                        tags = separator = String.Empty;
                    }

                    Tag tag;
                    // Unknown tag ids add nothing, and the separator is set only after a code was
                    // added, so no leading ", " appears.
                    if (availableTags.TryGetValue(tagRelationshipData.TagId.Value, out tag))
                    {
                        tags += separator + tag.Code;
                        separator = ", ";
                    }

                    currentId = tagRelationshipData.ObjectId.Value;

                }

               // Flushes the last object, which no id change follows; skipped when no row was
               // read.
               if (currentId != Guid.Empty)
                {
                    ITaggable businessObject = GetObject(businessObjects, currentId);
                    if (businessObject != null)
                    {
                        businessObject.Tags = tags;
                    }
               }
            }
        }
    }
}
