/*
 * A Client subclass whose overridden members return fixed values instead of stored data:
 * Guid.Empty for Id, a fixed placeholder text for Surname and empty strings for Number, the
 * address fields and the VAT number.
 */
using System;

namespace SolneTec.BusinessLayer.Entities
{
    public class EmptyClient : Client
    {
        public override Guid Id
        {
            get { return Guid.Empty; }
        }

        public override string Surname
        {
            get { return "(geen)"; }
            // Writes are refused: assigning Surname or Number throws NotSupportedException, while
            // the address and VAT properties override only a getter here.
            set { throw new NotSupportedException(); }
        }

        public override string Number
        {
            get { return string.Empty; }
            set { throw new NotSupportedException(); }
        }

        public override string StreetName
        {
            get { return string.Empty; }
        }

        public override string HouseNumber
        {
            get { return string.Empty; }
        }

        public override string City
        {
            get { return string.Empty; }
        }

        public override string PostalCode
        {
            get { return string.Empty; }
        }

        public override string VatNumber
        {
            get { return string.Empty; }
        }
    }
}
