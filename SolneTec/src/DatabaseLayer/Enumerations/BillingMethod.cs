using System;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// How a client's invoices are sent, derived from the client's flags in the order PDF by
    /// e-mail, e-Connect, LEDES, else post. The instances are shared, so they compare by
    /// reference.
    /// </summary>
    public class BillingMethod
    {
        private const string SEND_PDF_INVOICE = "ClientsSendPdfInvoice";
        private const string USE_ECONNECT = "ClientsUseEconnect";
        private const string USE_LEDES = "ClientsUseLedes";

        private Action<WhereClause> _setWhereConditions;

        public string Name { get; private set; }

        public static readonly BillingMethod
            Undefined = new BillingMethod { Name = "(onbepaald)", _setWhereConditions = where => { } },
            Email = new BillingMethod { Name = "e-mail", _setWhereConditions = where => where.AddWhere(SEND_PDF_INVOICE, true) },
            Econnect = new BillingMethod
            {
                Name = "e-Connect",
                _setWhereConditions = where =>
                {
                    where.AddWhere(SEND_PDF_INVOICE, false);
                    where.AddWhere(USE_ECONNECT, true);
                }
            },
            Ledes = new BillingMethod
            {
                Name = "LEDES",
                _setWhereConditions = where =>
                {
                    where.AddWhere(SEND_PDF_INVOICE, false);
                    where.AddWhere(USE_ECONNECT, false);
                    where.AddWhere(USE_LEDES, true);
                }
            },
            Post = new BillingMethod
            {
                Name = "post",
                _setWhereConditions = where =>
                {
                    where.AddWhere(SEND_PDF_INVOICE, false);
                    where.AddWhere(USE_ECONNECT, false);
                    where.AddWhereIsNullOrFalse(USE_LEDES);
                }
            };

        private BillingMethod()
        {
        }

        /// <summary>
        /// Narrows a select on the Clients table to the clients billed this way; Undefined adds
        /// nothing.
        /// </summary>
        public void SetWhereConditions(WhereClause where)
        {
            _setWhereConditions(where);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
