/*
 * Gives a typed list of tags backed by TagCrud. It adds a factory that returns the tags enabled
 * for a given kind of object, by setting one availability flag on a TagFilter before a single
 * read.
 */
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class TagList : GenericEntityList<Tag>
    {
        public TagList()
        {
            SetCrud(TagCrud.Instance);
        }

        public static TagList GetAvailableTagsForObject(string objName)
        {
            TagFilter filter = new TagFilter();
            // The object name selects which availability flag is set to Trivalent.True. Matching
            // is exact and case-sensitive. A name not listed sets no flag, so the read runs with
            // the filter's default values.
            switch (objName)
            {
                case "Client":
                    // "Client" maps to the relations flag, not to a client-named one.
                    filter.AvailableForRelations = Trivalent.True;
                    break;
                case "Case":
                    filter.AvailableForCases = Trivalent.True;
                    break;
                case "Activity":
                    filter.AvailableForActivities = Trivalent.True;
                    break;
                case "Disbursement":
                    filter.AvailableForDisbursements = Trivalent.True;
                    break;
                // Only "FinalInvoice" maps to the invoice flag.
                case "FinalInvoice":
                    filter.AvailableForInvoices = Trivalent.True;
                    break;
                case "Reminder":
                    filter.AvailableForReminders = Trivalent.True;
                    break;
                case "Deadline":
                    filter.AvailableForDeadlines = Trivalent.True;
                    break;
                case "EscrowAccount":
                    filter.AvailableForEscrowAccount = Trivalent.True;
                    break;
                // ThirdPartyPayment shares the escrow account flag, so it returns the same tags as
                // "EscrowAccount".
                case "ThirdPartyPayment":
                    filter.AvailableForEscrowAccount = Trivalent.True;
                    break;
            }

            TagList list = new TagList();
            list.ReadList(filter);

            return list;
        }
    }
}
