using System.Linq;


namespace Ixmemex.GUI.GridControls
{
    /// <summary>
    /// A grid that lists deadline abbreviations
    /// </summary>
    public class DeadlineAbbreviationGrid : IxmemexGrid, IAbbreviationGrid
    {
        private readonly int _columnAbbreviation;
        private readonly int _columnDescription;
        private readonly int _columnDefaultType;

        // to find DA objects based on its Code or Name property.
        private System.Collections.Generic.Dictionary<string, SolneTec.BusinessLayer.Entities.DeadlineAbbreviation> _dictionary;
        // Kept so Dispose can take the same handler off the shared listener again.
        private readonly Norlania.DataAccess.AbstractClasses.DataChangedEventHandler _abbreviationChanged;

        /// <summary>
        /// Initializes a new instance of the DeadlineAbbreviationsGrid class.
        /// </summary>
        public DeadlineAbbreviationGrid()
        {		
            HeaderBackColor = Global.NeutralColor;
            Name = "DeadlineAbbreviationGrid";

            _columnAbbreviation = AddColumn(Internationalization.I.T("Afk."));
            _columns[_columnAbbreviation].WidthType = Norlania.GUI.NorlaniaGridColumn.ColumnWidthType.ExactWidth;
            _columnDescription  = AddColumn(Internationalization.I.T(""));		
            _columns[_columnDescription].WidthType = Norlania.GUI.NorlaniaGridColumn.ColumnWidthType.FillWidth;
            var tempColumn = new Norlania.GUI.NorlaniaGridColumn(Internationalization.I.T("Soort"), DpiAwareX(70));
            _columnDefaultType  = AddColumn(tempColumn);

            _abbreviationChanged = delegate
            {
                this.Requery();
            };
            SolneTec.BusinessLayer.DataChangedEventListener.Instance.DeadlineAbbreviationChanged += _abbreviationChanged;

            this.Requery();

            Sort(0, true);	// Sort by abbreviation
        }

        /// <summary>
        /// Requeries the list of deadline abbreviations.
        /// </summary>
        public void Requery()
        {
            using (new WaitCursor())
            {
                this.Clear();

                SolneTec.BusinessLayer.Entities.Lists.DeadlineAbbreviationList allAbbreviations = new SolneTec.BusinessLayer.Entities.Lists.DeadlineAbbreviationList();
                allAbbreviations.ReadAll();

                // initialize or clear dictionary of all abbreviations
                if (this._dictionary == null)
                {
                    this._dictionary = new System.Collections.Generic.Dictionary<string, SolneTec.BusinessLayer.Entities.DeadlineAbbreviation>(allAbbreviations.Count);
                }
                this._dictionary.Clear();

                // fill grid, and fill dictionary
                foreach (SolneTec.BusinessLayer.Entities.DeadlineAbbreviation da in allAbbreviations)
                {
                    this.AddRow(this.CreateRow(da));
                    if (!this._dictionary.ContainsKey(da.Code.ToLower()))
                    {
                        this._dictionary.Add(da.Code.ToLower(), da);
                    }
                }
            }
        }

        /// <summary>
        /// Turns an abbreviation entity into a grid row.
        /// </summary>
        private Norlania.GUI.NorlaniaGridRow CreateRow(SolneTec.BusinessLayer.Entities.DeadlineAbbreviation abbreviation)
        {
            Norlania.GUI.NorlaniaGridRow row = this.NewRow();

            row.Id = abbreviation.Id;
            row.SetValue(_columnAbbreviation, abbreviation.Code);
            row.SetValue(_columnDescription, abbreviation.Name);
            row.SetValue(_columnDefaultType, SolneTec.DatabaseLayer.Enumerations.DeadlineEnums.DeadlineTypeToString(abbreviation.DefaultType));

            return row;
        }

        /// <summary>
        /// Gets the abbreviation object matching the given abbreviation code.
        /// </summary>
        public SolneTec.BusinessLayer.Entities.IAbbreviation GetAbbreviationObjectByAbbreviation(string abbreviation)
        {
            if (this._dictionary == null)
            {
                return null;
            }
            SolneTec.BusinessLayer.Entities.DeadlineAbbreviation da = null;
            if (this._dictionary.TryGetValue(abbreviation.ToLower(), out da))
            {
                return da;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the object corresponding to a string value in the description column.
        /// </summary>
        public SolneTec.BusinessLayer.Entities.IAbbreviation GetAbbreviationObjectByDescription(string description)
        {
            if (this._dictionary == null)
            {
                return null;
            }

            return this._dictionary.Values.FirstOrDefault(abbr => abbr.Name.Equals(description));
        }

        // Don't include a header with export
        protected override string GenerateHeadLine(Norlania.GUI.NorlaniaGrid.ExportEventArgs e)
        {
            return null;
        }

        // Don't include a totals row with export
        protected override Norlania.GUI.NorlaniaGridRow GenerateTotalRow(Norlania.GUI.NorlaniaGrid.ExportEventArgs e)
        {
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
                SolneTec.BusinessLayer.DataChangedEventListener.Instance.DeadlineAbbreviationChanged -= _abbreviationChanged;
            }
            base.Dispose(disposing);
        }
    }
}
