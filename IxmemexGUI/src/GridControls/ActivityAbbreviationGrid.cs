using System.Linq;


namespace Ixmemex.GUI.GridControls
{
    /// <summary>
    /// A grid that lists activity abbreviations
    /// </summary>
    public class ActivityAbbreviationGrid : IxmemexGrid, IAbbreviationGrid
    {
        private readonly int _columnAbbreviation;
        private readonly int _columnDescription;
        private readonly int _columnDefaultFactor;

        private System.Collections.Generic.Dictionary<string, SolneTec.BusinessLayer.Entities.ActivityAbbreviation> _dictionary;
        // Kept so Dispose can take the same handler off the shared listener again.
        private readonly Norlania.DataAccess.AbstractClasses.DataChangedEventHandler _abbreviationChanged;

        /// <summary>
        /// Initializes a new instance of the ActivityAbbreviationGrid class.
        /// </summary>
        public ActivityAbbreviationGrid()
        {
            HeaderBackColor = Global.NeutralColor;
            Name = "ActivityAbbreviationGrid";

            _columnAbbreviation = AddColumn(Internationalization.I.T("Afk."));
            _columns[_columnAbbreviation].WidthType = Norlania.GUI.NorlaniaGridColumn.ColumnWidthType.ExactWidth;
            _columnDescription  = AddColumn(Internationalization.I.T(""));
            _columns[_columnDescription].WidthType = Norlania.GUI.NorlaniaGridColumn.ColumnWidthType.FillWidth;

            var tempColumn = new Norlania.GUI.NorlaniaGridColumn("Factor", _x50);
            tempColumn.AlignLeft = false;
            tempColumn.Comparer = Norlania.Library.Comparers.NumericStringComparer.Instance;
            _columnDefaultFactor = AddColumn(tempColumn);


            _abbreviationChanged = delegate
            {
                this.Requery();
            };
            SolneTec.BusinessLayer.DataChangedEventListener.Instance.ActivityAbbreviationChanged += _abbreviationChanged;

            this.Requery();

            Sort(0, true);	// Sort by abbreviation
        }

        /// <summary>
        /// Requeries the list of activity abbreviations.
        /// </summary>
        public void Requery()
        {
            using (new WaitCursor())
            {
                this.Clear();

                SolneTec.BusinessLayer.Entities.Lists.ActivityAbbreviationList allAbbreviations = new SolneTec.BusinessLayer.Entities.Lists.ActivityAbbreviationList();
                allAbbreviations.ReadAll();

                if (this._dictionary == null)
                {
                    this._dictionary = new System.Collections.Generic.Dictionary<string, SolneTec.BusinessLayer.Entities.ActivityAbbreviation>(allAbbreviations.Count);
                }
                this._dictionary.Clear();
                
                foreach (SolneTec.BusinessLayer.Entities.ActivityAbbreviation aa in allAbbreviations)
                {
                    this.AddRow(this.CreateRow(aa));
                    if (!this._dictionary.ContainsKey(aa.Code.ToLower()))
                    {
                        this._dictionary.Add(aa.Code.ToLower(), aa);
                    }
                }
            }
        }

        /// <summary>
        /// Turns an abbreviation entity into a grid row.
        /// </summary>
        private Norlania.GUI.NorlaniaGridRow CreateRow(SolneTec.BusinessLayer.Entities.ActivityAbbreviation abbreviation)
        {
            Norlania.GUI.NorlaniaGridRow row = this.NewRow();

            row.Id = abbreviation.Id;
            row.SetValue(_columnAbbreviation, abbreviation.Code);
            row.SetValue(_columnDescription, abbreviation.Name);
            row.SetValue(_columnDefaultFactor, Norlania.Library.Converters.NorlaniaToStringConverter.FactorToString(abbreviation.DefaultFactor));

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

            SolneTec.BusinessLayer.Entities.ActivityAbbreviation aa = null;
            if (this._dictionary.TryGetValue(abbreviation.ToLower(), out aa))
            {
                return aa;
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
                SolneTec.BusinessLayer.DataChangedEventListener.Instance.ActivityAbbreviationChanged -= _abbreviationChanged;
            }
            base.Dispose(disposing);
        }
    }
}
