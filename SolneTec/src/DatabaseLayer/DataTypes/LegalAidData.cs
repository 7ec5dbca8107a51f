/*
 * Holds one legal aid record tied to a case and a client: a number, application and decision
 * dates, a Decision and LawArea stored as enum-typed fields, and a set of decimal amounts plus one
 * bool. The fields are auto-properties with private setters instead of separate backing fields.
 * Inside the class, InitializeFieldList registers all sixteen of them for the base class, and
 * CloneFields reassigns each one from another LegalAidData. The table name comes from
 * LegalAidCrud.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class LegalAidData : RecordAbstract
    {
        /// <summary>
        /// Each field is an auto-property with a private setter. Callers get the field object and
        /// can change its value, but they cannot swap the object; only CloneFields below does that.
        /// </summary>
        public DataField<Guid> CaseId { get; private set; } = new DataField<Guid>("CaseGUID");
        public DataField<Guid> ClientId { get; private set; } = new DataField<Guid>("ClientGUID");
        public DataStringField Number { get; private set; } = new DataStringField("Number");
        public DataField<DateTime> ApplicationDate { get; private set; } = new DataField<DateTime>("ApplicationDate");
        public DataField<DateTime> DecisionsDate { get; private set; } = new DataField<DateTime>("DecisionsDate");

        /// <summary>
        /// Decision and LawArea use DataObjectField with an enum and int as type arguments, unlike
        /// the plain DataField used for the other columns.
        /// </summary>
        public DataObjectField<LegalAidDecision, int> Decision { get; private set; } =
            new DataObjectField<LegalAidDecision, int>("Decision");

        public DataField<decimal> TotalFee { get; private set; } = new DataField<decimal>("TotalFee");
        public DataField<decimal> ClientsContribution { get; private set; } = new DataField<decimal>("ClientsContribution");

        public DataObjectField<LegalAidLawArea, int> LawArea { get; private set; } =
            new DataObjectField<LegalAidLawArea, int>("LawArea");

        /// <summary>
        /// Several property names differ from their column names: this one maps to
        /// "AfVergoedingKostenRechtsbijstand", ProceskostenveroordelingImposedByCourt maps to
        /// "Proceskostenveroordeling" and CopyIsSentToCourt maps to "KopieNaarRechtbank". Queries
        /// must use the column strings.
        /// </summary>
        public DataField<decimal> VergoedingKostenRechtsbijstandSubstractedByRvR { get; private set; } =
            new DataField<decimal>("AfVergoedingKostenRechtsbijstand");

        public DataField<decimal> ProceskostenveroordelingImposedByCourt { get; private set; } =
            new DataField<decimal>("Proceskostenveroordeling");

        public DataField<bool> CopyIsSentToCourt { get; private set; } = new DataField<bool>("KopieNaarRechtbank");

        /// <summary>
        /// BasisBedrag and the three LegalRvR amounts are decimal columns, like TotalFee and
        /// ClientsContribution.
        /// </summary>
        public DataField<decimal> BasisBedrag { get; private set; } = new DataField<decimal>("BasisBedrag");

        public DataField<decimal> LegalRvRReistijdvergoeding { get; private set; } =
            new DataField<decimal>("LegalRvRReistijdvergoeding");

        public DataField<decimal> LegalRvRReiskostenvergoeding { get; private set; } =
            new DataField<decimal>("LegalRvRReiskostenvergoeding");

        public DataField<decimal> LegalRvRVasteKostenvergoeding { get; private set; } =
            new DataField<decimal>("LegalRvRVasteKostenvergoeding");

        public LegalAidData()
        {
            base.RecordInformation.TableName = LegalAidCrud.Instance.TableName;
        }

        /// <summary>
        /// Nothing is created here because the property initializers have already built every
        /// field.
        /// </summary>
        protected override void InitializeFields() { }

        protected override void InitializeFieldList()
        {
            // Sixteen fields are added. LegalRvRReiskostenvergoeding comes before
            // LegalRvRReistijdvergoeding, the reverse of their declaration order.
            _dataFields = new List<IDataField>();
            _dataFields.Add(CaseId);
            _dataFields.Add(ClientId);
            _dataFields.Add(Number);
            _dataFields.Add(ApplicationDate);
            _dataFields.Add(DecisionsDate);
            _dataFields.Add(Decision);
            _dataFields.Add(TotalFee);
            _dataFields.Add(ClientsContribution);
            _dataFields.Add(LawArea);
            _dataFields.Add(VergoedingKostenRechtsbijstandSubstractedByRvR);
            _dataFields.Add(ProceskostenveroordelingImposedByCourt);
            _dataFields.Add(CopyIsSentToCourt);
            _dataFields.Add(BasisBedrag);
            _dataFields.Add(LegalRvRReiskostenvergoeding);
            _dataFields.Add(LegalRvRReistijdvergoeding);
            _dataFields.Add(LegalRvRVasteKostenvergoeding);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws when that is another record type.
            CloneFields((LegalAidData) that);
        }

        protected void CloneFields(LegalAidData that)
        {
            // These assignments go through the private setters, so each property afterwards holds
            // the clone and not the source object.
            CaseId = that.CaseId.Clone();
            ClientId = that.ClientId.Clone();
            Number = that.Number.Clone();
            ApplicationDate = that.ApplicationDate.Clone();
            DecisionsDate = that.DecisionsDate.Clone();
            Decision = that.Decision.Clone();
            TotalFee = that.TotalFee.Clone();
            ClientsContribution = that.ClientsContribution.Clone();
            LawArea = that.LawArea.Clone();
            VergoedingKostenRechtsbijstandSubstractedByRvR =
                that.VergoedingKostenRechtsbijstandSubstractedByRvR.Clone();
            ProceskostenveroordelingImposedByCourt = that.ProceskostenveroordelingImposedByCourt.Clone();
            CopyIsSentToCourt = that.CopyIsSentToCourt.Clone();
            BasisBedrag = that.BasisBedrag.Clone();
            LegalRvRReiskostenvergoeding = that.LegalRvRReiskostenvergoeding.Clone();
            LegalRvRReistijdvergoeding = that.LegalRvRReistijdvergoeding.Clone();
            LegalRvRVasteKostenvergoeding = that.LegalRvRVasteKostenvergoeding.Clone();
        }
    }
}
