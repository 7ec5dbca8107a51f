using System.Linq;


namespace Ixmemex.GUI.GridControls
{
    /// <summary>
    /// A grid that lists abbreviations for disbursement codes
    /// </summary>
    public class DisbursementAbbreviationGrid : IxmemexGrid, IAbbreviationGrid
    {
        private readonly int _columnAbbreviation;
        private readonly int _columnDescription;

        private System.Collections.Generic.Dictionary<string, SolneTec.BusinessLayer.Entities.DisbursementAbbreviation> _dictionary;
        // Kept so Dispose can take the same handler off the shared listener again.
        private readonly Norlania.DataAccess.AbstractClasses.DataChangedEventHandler _abbreviationChanged;

        /// <summary>
        /// Initializes a new instance of the DisbursementAbbreviationGrid
        /// </summary>
        public DisbursementAbbreviationGrid()
        {
            HeaderBackColor = Global.NeutralColor;
            Name = "DisbursementAbbreviationGrid";

            _columnAbbreviation = AddColumn(Internationalization.I.T("Afk."), DpiAwareX(50));
            _columns[_columnAbbreviation].WidthType = Norlania.GUI.NorlaniaGridColumn.ColumnWidthType.ExactWidth;
            _columnDescription  = AddColumn(Internationalization.I.T(""), DpiAwareX(150));
            _columns[_columnDescription].WidthType = Norlania.GUI.NorlaniaGridColumn.ColumnWidthType.FillWidth;

            _abbreviationChanged = (c, e) =>
            {
                this.Requery();
            };
            SolneTec.BusinessLayer.DataChangedEventListener.Instance.DisbursementAbbreviationChanged += _abbreviationChanged;

            this.Requery();
        }

        /// <summary>
        /// Requeries the list of disbursement codes.
        /// </summary>
        public void Requery()
        {
            using (new WaitCursor())
            {
                this.Clear();

                SolneTec.BusinessLayer.Entities.Lists.DisbursementAbbreviationList allAbbreviations = new SolneTec.BusinessLayer.Entities.Lists.DisbursementAbbreviationList();
                allAbbreviations.ReadAll();

                if (this._dictionary == null)
                {
                    this._dictionary = new System.Collections.Generic.Dictionary<string, SolneTec.BusinessLayer.Entities.DisbursementAbbreviation>(allAbbreviations.Count);
                }
                this._dictionary.Clear();
                
                foreach (SolneTec.BusinessLayer.Entities.DisbursementAbbreviation fa in allAbbreviations)
                {
                    this.AddRow(this.CreateRow(fa));
                    if (!this._dictionary.ContainsKey(fa.Code.ToLower()))
                    {
                        this._dictionary.Add(fa.Code.ToLower(), fa);
                    }
                }
            }
        }

        /// <summary>
        /// Turns an abbreviation entity into a grid row.
        /// </summary>
        private Norlania.GUI.NorlaniaGridRow CreateRow(SolneTec.BusinessLayer.Entities.DisbursementAbbreviation abbreviation)
        {
            Norlania.GUI.NorlaniaGridRow row = this.NewRow();

            row.Id = abbreviation.Id;
            row.SetValue(_columnAbbreviation, abbreviation.Code);
            row.SetValue(_columnDescription, abbreviation.Name);

            return row;
        }

        /// <summary>
        /// Gets the abbreviation object matching the given abbreviation code.
        /// </summary>
        /// <returns></returns>
        public SolneTec.BusinessLayer.Entities.IAbbreviation GetAbbreviationObjectByAbbreviation(string abbreviation)
        {
            if (this._dictionary == null)
            {
                return null;
            }

            SolneTec.BusinessLayer.Entities.DisbursementAbbreviation abbr = null;
            if (this._dictionary.TryGetValue(abbreviation.ToLower(), out abbr))
            {
                return abbr;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the object corresponding to a string value in the description column.
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public SolneTec.BusinessLayer.Entities.IAbbreviation GetAbbreviationObjectByDescription(string description)
        {
            if (this._dictionary == null)
            {
                return null;
            }

            return this._dictionary.Values.FirstOrDefault(abbr => abbr.Name.Equals(description));
        }

        protected override string GenerateHeadLine(Norlania.GUI.NorlaniaGrid.ExportEventArgs e)
        {
            // no headline
            return null;
        }

        protected override Norlania.GUI.NorlaniaGridRow GenerateTotalRow(Norlania.GUI.NorlaniaGrid.ExportEventArgs e)
        {
            // no total row
            return null;
        }

        /// <summary>
        /// Takes the handler off the listener, which outlives the grid and would otherwise keep it
        /// alive and requerying.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SolneTec.BusinessLayer.DataChangedEventListener.Instance.DisbursementAbbreviationChanged -= _abbreviationChanged;
            }
            base.Dispose(disposing);
        }
    }
}
