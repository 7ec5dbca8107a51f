/*
 * Holds a grid of up to 50 columns by 200 rows of cells, filled either from a template XML element
 * or row by row from code, and prints it with word-wrapped text and per-cell border lines. Columns
 * carry width, style and alignment; cells carry text, style, border and column span; the table and
 * its rows carry If/Unless conditions. SubstituteVariables turns a template table into a printable
 * copy by dropping rows whose conditions fail and filling in cell variables, and Print then lays
 * that copy out row by row. Styles resolve cell first, then column, then table, and heights are
 * measured in pixels and converted to centimetres.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Xml;
using Norlania.Library.DataTypes;

namespace Norlania.Library.Printing
{
   public class PrintableTable : PrintableObject, ICloneable
   {
      /// <summary>
      /// Flag values combine, so one cell can have any set of sides; Print tests each bit
      /// separately.
      /// </summary>
      [Flags]
      public enum Border
      {
         None = 0,
         Left = 1,
         Right = 2,
         Below = 4,
         Above = 8,
         /// <summary>
         /// All is 15, the four single sides only; it does not include Dubbletop.
         /// </summary>
         All = 1 + 2 + 4 + 8,
         // A double line above, as under a column of amounts before its total.
         Dubbletop = 16
      }

      /// <summary>
      /// Fixed capacity: once these counts are reached, the readers stop and the Add methods return
      /// -1 instead of growing the arrays.
      /// </summary>
      const int _maxRows = 200;
      const int _maxCols = 50;

      int _countCols;
      int _countRows;

      /// <summary>
      /// Indexed [column, row]; slots past ColCount or RowCount may still hold old cells after
      /// removals.
      /// </summary>
      PrintableTableCell[,] _cells = new PrintableTableCell[_maxCols, _maxRows];
      PrintableTableCol[] _cols = new PrintableTableCol[_maxCols];

      /// <summary>
      /// One entry per row slot, filled only when rows are read from XML.
      /// </summary>
      ConditionStruct[] _rowIfConditions = new ConditionStruct[_maxRows];
      ConditionStruct[] _rowUnlessConditions = new ConditionStruct[_maxRows];

      /// <summary>
      /// Gap in centimetres kept at the right of a cell's text, except in the last column.
      /// </summary>
      const float _cmxCellMargin = 0.2f;

      string _style = String.Empty;

      #region Constructors

      public PrintableTable()
      {
      }

      public PrintableTable(XmlNode textNode)
      {
         ImportFromXml(textNode);
      }

      /// <summary>
      /// Cells and columns are cloned slot by slot, so the copy can be changed without touching the
      /// original; row conditions are assigned over as values.
      /// </summary>
      public PrintableTable(PrintableTable original)
      {
         _cmyTop = original._cmyTop;
         _cmxLeft = original._cmxLeft;
         _ifCondition = original._ifCondition;
         _unlessCondition = original._unlessCondition;

         _countCols = original._countCols;
         _countRows = original._countRows;
         _style = original._style;

         for (int c = 0; c < _maxCols; c++)
            for (int r = 0; r < _maxRows; r++)
               if (original._cells[c, r] != null)
                  _cells[c, r] = original._cells[c, r].Clone();
         for (int c = 0; c < _maxCols; c++)
            if (original._cols[c] != null)
               _cols[c] = original._cols[c].Clone();
         for (int r = 0; r < _maxRows; r++)
         {
            _rowIfConditions[r] = original._rowIfConditions[r];
            _rowUnlessConditions[r] = original._rowUnlessConditions[r];
         }
      }

      #endregion

      #region Overrides for Definition

      public PrintableTable Clone()
      {
         return new PrintableTable(this);
      }

      Object ICloneable.Clone()
      {
         return Clone();
      }

      /// <summary>
      /// Runs two passes per row. The first prints each cell's text and finds the row height as the
      /// tallest cell. The second draws the borders, which need that final height. cmyTop then
      /// moves down by the row height.
      /// </summary>
      public override void Print(IPrintingFunctions graphics, StyleDefinitions styles)
      {
         float cmyTop = _cmyTop;
         for (int r = 0; r < _countRows; r++)
         {
            float rowCmy = 0;
            float rowCmyWithSpace = 0;
            float cmxLeft = _cmxLeft;
            for (int c = 0; c < _countCols; c++)
            {
               Font font = GetFont(styles, c, r);
               StyleDefinition style = GetStyleDefinition(styles, c, r);
               float lineheight;
               lineheight = PxyLineHeight(graphics, font, style.LineHeight);

               float cmxCellWidth = CalculateOuterCellWidth(c, r);
               // als de cel de tekst bevat en deze breed genoeg is om de cel te kunnen gebruiken dan doen we dit
               // anders alleen de hoogte ivm de celuitlijningselementen
               string celText = _cells[c, r]?.Text?.Trim() ?? String.Empty;
               // An outer width under 0.4 cm, twice the margin, is too narrow for text, so the
               // cell only counts toward the row height with one line.
               bool bTextToSmall = cmxCellWidth < PrintableTable._cmxCellMargin * 2;

               if (String.IsNullOrEmpty(celText) || bTextToSmall)
               {
                  if (rowCmy < lineheight)
                  {
                     rowCmy = lineheight;
                     // rowCmy is in pixels from the measuring call; rowCmyWithSpace is that height
                     // in centimetres, used for text rectangles and for advancing cmyTop.
                     rowCmyWithSpace = graphics.CmyFromPxy(rowCmy);
                  }
                  cmxLeft += cmxCellWidth;
               }
               else
               {
                  TextAlignment alignment = _cols[c].TextAlignment;
                  float cmxWidth = CalculateInnerCellWidth(c, r);

                  var pxxWidth = graphics.PxxFromCmx(cmxWidth);
                  lineheight = PxyTextHeight(graphics, font, style.LineHeight, celText, pxxWidth);
                  if (rowCmy < lineheight)
                  {
                     rowCmy = lineheight;
                     rowCmyWithSpace = graphics.CmyFromPxy(rowCmy);
                  }
                  // The height is the row height found so far, from this cell and the earlier
                  // cells of the row.
                  RectangleF rectangle = new RectangleF(cmxLeft, cmyTop, cmxWidth, rowCmyWithSpace);
                  graphics.PxrFromCmr(rectangle);

                  if (style.Uppercase)
                     celText = celText.ToUpperInvariant();
                  PrintTextWordWrapped(graphics, style.Color, celText, rectangle, font, alignment, style.LineHeight);

                  cmxLeft += cmxCellWidth;
               }
               // Skips the columns this cell spans: with ColSpan 3 at c = 1, c becomes 3 and the
               // loop's c++ moves on to column 4.
               c += _cells[c, r].ColSpan - 1;
            }

            // Lijnen printen
            cmxLeft = _cmxLeft;
            for (int c = 0; c < _countCols; c++)
            {
               // Walks the spans the same way as the text pass, so the lines cover the whole
               // spanned width.
               Border border = _cells[c, r].Border;
               float cmxCellWidth = _cols[c].CmxWidth;
               for (int s = 1; s < _cells[c, r].ColSpan; s++)
                  cmxCellWidth += _cols[c + s].CmxWidth;

               if (border != Border.None)
               {
                  float pxyOne = graphics.PxyFromCmy(cmyTop);
                  float pxyTwo = graphics.PxyFromCmy(cmyTop + rowCmyWithSpace);
                  float pxxOne = graphics.PxxFromCmx(cmxLeft);
                  float pxxTwo = graphics.PxxFromCmx(cmxLeft + cmxCellWidth);
                  if ((border & (Border.Above | Border.Dubbletop)) > 0)
                     graphics.DrawLine(Pens.Black, pxxOne, pxyOne, pxxTwo, pxyOne);
                  if ((border & Border.Dubbletop) > 0)
                     graphics.DrawLine(Pens.Black, pxxOne, pxyOne + graphics.PxyFromCmy(0.05f), pxxTwo, pxyOne + graphics.PxyFromCmy(0.05f));
                  if ((border & Border.Below) > 0)
                     graphics.DrawLine(Pens.Black, pxxOne, pxyTwo, pxxTwo, pxyTwo);
                  if ((border & Border.Left) > 0)
                     graphics.DrawLine(Pens.Black, pxxOne, pxyOne, pxxOne, pxyTwo);
                  if ((border & Border.Right) > 0)
                     graphics.DrawLine(Pens.Black, pxxTwo, pxyOne, pxxTwo, pxyTwo);
               }

               cmxLeft += cmxCellWidth;
               c += _cells[c, r].ColSpan - 1;
            }

            cmyTop += rowCmyWithSpace;
         }
      }

      /// <summary>
      /// Sums the width of the column and of each column it spans; widths 3.0, 2.0 and 1.5 with
      /// ColSpan 2 at column 0 give 5.0 cm.
      /// </summary>
      float CalculateOuterCellWidth(int col, int row)
      {
         float cmxCellWidth = _cols[col].CmxWidth;
         for (int s = 1; s < _cells[col, row].ColSpan; s++)
            cmxCellWidth += _cols[col + s].CmxWidth;

         return cmxCellWidth;
      }

      /// <summary>
      /// Takes the outer width less the 0.2 cm margin, but only when the width exceeds 0.5 cm and
      /// the span does not reach the last column. For example, a 3.0 cm cell in column 0 of three
      /// gives 2.8, while the last column keeps its full width.
      /// </summary>
      float CalculateInnerCellWidth(int col, int row)
      {
         var cmxCellWidth = CalculateOuterCellWidth(col, row);

         bool lastColumn = (col + _cells[col, row].ColSpan) >= _countCols;
         if (cmxCellWidth > 0.5f && !lastColumn)
            cmxCellWidth -= _cmxCellMargin;
         return cmxCellWidth;
      }

      public float CmxWidth
      {
         get
         {
            // Only the columns in use are summed.
            return _cols.Take(_countCols).Sum(col => col.CmxWidth);
         }
      }

      /// <summary>
      /// Uses the same lookup order as GetFont; without definitions, a fresh StyleDefinition
      /// supplies the default values.
      /// </summary>
      StyleDefinition GetStyleDefinition(StyleDefinitions styleDefinitions, int col, int row)
      {
         if (styleDefinitions == null)
            return new StyleDefinition();
         if ((_cells[col, row] != null) && !String.IsNullOrEmpty(_cells[col, row].Style))
            return styleDefinitions.GetStyle(_cells[col, row].Style);
         if ((_cols[col] != null) && !String.IsNullOrEmpty(_cols[col].Style))
            return styleDefinitions.GetStyle(_cols[col].Style);
         return styleDefinitions.GetStyle(_style);
      }


      /// <summary>
      ///    Bekijk eerst welke styles gebruikt moeten worden:
      ///    - De style bij de cel
      ///    - De style bij de kolom
      ///    - De style bij de tabel
      /// </summary>
      Font GetFont(StyleDefinitions styleDefinitions, int col, int row)
      {
         if (styleDefinitions == null)
            return new Font("Arial", 10);
         if ((_cells[col, row] != null) && !String.IsNullOrEmpty(_cells[col, row].Style))
            return styleDefinitions.GetFont(_cells[col, row].Style);
         if ((_cols[col] != null) && !String.IsNullOrEmpty(_cols[col].Style))
            return styleDefinitions.GetFont(_cols[col].Style);
         return styleDefinitions.GetFont(_style);
      }


      #endregion

      #region Methods for Template

      /// <summary>
      /// Reads the table's basic properties and Style, then its Cols and Rows children by name in
      /// any letter case; other children are ignored. Cols must come before Rows, since ReadRows
      /// reads no more cells per row than the columns already counted.
      /// </summary>
      public override void ImportFromXml(XmlNode tableNode)
      {
         ImportBasicProperties(tableNode);
         _style = XmlDocumentIO.ReadAttribute(tableNode, "Style", String.Empty);

         XmlNodeList nodeChildren = tableNode.ChildNodes;
         // Only counts child nodes, so any two children pass this check.
         if (nodeChildren.Count < 2)
            throw new ApplicationException("Verwacht minimaal een <Rows> en een <Cols> element in <Table>.");

         foreach (XmlNode node in nodeChildren)
         {
            switch (node.Name.ToLower())
            {
               case "cols":
                  ReadColumns(node.ChildNodes);
                  break;
               case "rows":
                  ReadRows(node.ChildNodes);
                  break;
            }
         }
      }

      /// <summary>
      /// Returns false and no object when the table's own conditions fail. Otherwise it builds a
      /// new table with the same properties, columns and style, and copies in only the rows that
      /// pass their conditions, packed with no gaps, each cell run through its own substitution.
      /// The column array is copied with Array.Clone, so the column objects themselves are shared
      /// with this table. The result carries no row conditions, because its rows are already
      /// filtered.
      /// </summary>
      public override bool SubstituteVariables(ITemplateBody templateBody, out PrintableObject printableObject)
      {
         if (!CheckConditions(templateBody))
         {
            printableObject = null;
            return false;
         }
         PrintableTable printableTable = new PrintableTable();
         printableTable.CopyProperties(this);
         printableTable._cols = (PrintableTableCol[])_cols.Clone();
         printableTable._countCols = _countCols;
         printableTable.Style = Style;

         int countRows = 0;
         for (int r = 0; r < _countRows; r++)
         {
            // if condition is set but expression evaluates to false
            if ((_rowIfConditions[r].IsSet && SubstituteVariables(_rowIfConditions[r].Condition, templateBody).Length == 0)
               // or unless conditions is set and expression evaluates to true
               || (_rowUnlessConditions[r].IsSet && SubstituteVariables(_rowUnlessConditions[r].Condition, templateBody).Length > 0))
               // don't print row
               continue;

            for (int c = 0; c < _countCols; c++)
            {
               // Missing cells become empty ones, so the printable copy has a cell in every slot
               // of its rows.
               if (_cells[c, r] == null)
                  printableTable._cells[c, countRows] = new PrintableTableCell();
               else
                  printableTable._cells[c, countRows] = _cells[c, r].SubstituteVariables(templateBody);
            }
            countRows++;
         }

         printableTable._countRows = countRows;
         printableObject = printableTable;
         return true;
      }

      public override float CmyCalculateHeight(StyleDefinitions styleDefinitions, ITemplateBody body)
      {
         float height = 0;
         for (int r = 0; r < _countRows; r++)
            height += CmyCalculateRowHeight(styleDefinitions, body, r);
         return height;
      }

      /// <summary>
      /// Returns 0 for a row outside the table or hidden by its conditions, using the same test as
      /// SubstituteVariables. Otherwise it measures each cell on the 100 dpi graphics at its inner
      /// width and returns the tallest, converted to centimetres.
      /// </summary>
      public float CmyCalculateRowHeight(StyleDefinitions styleDefinitions, ITemplateBody templateBody, int row)
      {
         if (row < 0)
            return 0;
         if (row >= _countRows)
            return 0;

         if (_rowIfConditions[row].IsSet && SubstituteVariables(_rowIfConditions[row].Condition, templateBody).Length == 0)
            return 0;
         if (_rowUnlessConditions[row].IsSet && SubstituteVariables(_rowUnlessConditions[row].Condition, templateBody).Length > 0)
            return 0;

         float heightPiecesMax = 0;

         for (int c = 0; c < _countCols; c++)
         {
            float cmxWidth = CalculateInnerCellWidth(c, row);
            float pxxWidth = PxFromCm(cmxWidth);
            Font font = GetFont(styleDefinitions, c, row);
            StyleDefinition style = GetStyleDefinition(styleDefinitions, c, row);

            var celText = _cells[c, row] == null ? string.Empty : _cells[c, row].Text;
            // Variables are filled in only when a body is given and the text holds "[%", so the
            // measured text matches what will print.
            if(!String.IsNullOrEmpty(celText) 
               && celText.Contains("[%") 
               && templateBody != null)
            {
               celText = SubstituteVariables(celText, templateBody);
            }

            float heightPieces;
            // Empty text, or a column under 0.5 cm wide, counts as one line of the style's line
            // height.
            if (String.IsNullOrEmpty(celText) ||_cols[c].CmxWidth < 0.5)
               heightPieces = PxyLineHeight(PrintableObject._100dpiGraphics, font,
                                   style.LineHeight);
            else
               heightPieces = PxyTextHeight(PrintableObject._100dpiGraphics, font, style.LineHeight,
                                      celText, pxxWidth);
            if (heightPiecesMax < heightPieces)
               heightPiecesMax = heightPieces;

            // Skips spanned columns the same way as Print.
            c += _cells[c, row].ColSpan - 1;
         }

         return CmFromPx(heightPiecesMax);
      }

      /// <summary>
      /// Appends the row, measures it as the last row, then removes it, leaving the table as it
      /// was. When AddRow fails because the table is full or the entry count is wrong, nothing is
      /// removed and the existing last row is measured instead.
      /// </summary>
      public float CmyCalculateRowHeightWithoutInsert(StyleDefinitions styles, ITemplateBody templateBody, string[] row)
      {
         int added = AddRow(row, "", Border.None, 0, int.MaxValue, false);
         float result = CmyCalculateRowHeight(styles, templateBody, RowCount - 1);
         if (added >= 0)
            RemoveRow();
         return result;
      }

      /// <summary>
      /// Columns past 50 are dropped without notice.
      /// </summary>
      void ReadColumns(XmlNodeList colNodes)
      {
         foreach (XmlNode colNode in colNodes)
         {
            if (_countCols >= _maxCols)
               return;

            _cols[_countCols] = new PrintableTableCol(colNode);
            _countCols++;
         }
      }

      /// <summary>
      /// Rows past 200 and cells past ColCount are dropped; a row with fewer cells leaves its
      /// remaining slots null.
      /// </summary>
      void ReadRows(XmlNodeList rowNodes)
      {
         foreach (XmlNode rowNode in rowNodes)
         {
            if (_countRows >= _maxRows)
               return;

            // A missing If or Unless attribute is passed on as null.
            _rowIfConditions[_countRows] = SetCondition(XmlDocumentIO.ReadAttribute(rowNode, "If", null));
            _rowUnlessConditions[_countRows] = SetCondition(XmlDocumentIO.ReadAttribute(rowNode, "Unless", null));

            int c = 0;
            foreach (XmlNode cellNode in rowNode.ChildNodes)
            {
               if (c >= _countCols)
                  break;

               _cells[c, _countRows] = new PrintableTableCell(cellNode);
               c++;
            }
            _countRows++;
         }
      }

      #endregion

      #region Methods for Program

      public int AddColumn(float cmxWidth)
      {
         return AddColumn(cmxWidth, String.Empty);
      }

      /// <summary>
      /// Returns the new column's index, or -1 when all 50 columns are in use.
      /// </summary>
      public int AddColumn(float cmxWidth, string style)
      {
         if (_countCols >= _maxCols)
            return -1;

         _cols[_countCols] = new PrintableTableCol(cmxWidth, style);
         _countCols++;
         return _countCols - 1;
      }

      public int AddColumn(float cmxWidth, TextAlignment alignment)
      {
         if (_countCols >= _maxCols)
            return -1;

         _cols[_countCols] = new PrintableTableCol(cmxWidth, alignment);
         _countCols++;
         return _countCols - 1;
      }

      /// <summary>
      /// Every entry is null, so each cell gets null text and ContainsVariable false.
      /// </summary>
      public int AddEmptyRow()
      {
         string[] text = new string[ColCount];
         return AddRow(text, "", Border.None, 0, int.MaxValue, false);
      }

      /// <summary>
      /// Has no range check, so col must be an index below ColCount.
      /// </summary>
      public void SetColumnWidth(int col, float cmxWidth)
      {
         _cols[col].CmxWidth = cmxWidth;
      }

      /// <summary>
      /// Returns the new row's index, -1 when 200 rows exist, or -2 when row does not have one
      /// entry per column. Every cell gets the same style, and border goes only to columns from
      /// borderStart to borderEnd inclusive. With autoSpan, a cell spans the empty entries after
      /// it: ["Total", "", "", "12"] gives ColSpan 3 at column 0, and Print then skips columns 1
      /// and 2.
      /// </summary>
      public int AddRow(string[] row, string style = "", Border border = Border.None, int borderStart = 0, int borderEnd = int.MaxValue, bool autoSpan = false)
      {
         if (_countRows >= _maxRows)
            return -1;

         if (row.Length != _countCols)
            return -2;

         for (int c = 0; c < _countCols; c++)
         {
            PrintableTableCell cell = new PrintableTableCell();
            cell.Text = row[c];
            cell.Style = style;
            if ((c >= borderStart) && (c <= borderEnd))
               cell.Border = border;
            if (autoSpan)
            {
               int span = 1;
               while ((c + span < _countCols) && String.IsNullOrEmpty(row[c + span]))
                  span++;
               cell.ColSpan = span;
            }
            _cells[c, _countRows] = cell;
         }

         _countRows++;

         return _countRows - 1;
      }

      /// <summary>
      /// Replaces each existing cell's border with Below, dropping any other sides it had.
      /// </summary>
      public void UnderlineLastRow()
      {
         int row = _countRows - 1;
         if (row < 0)
            return;

         for (int c = 0; c < _countCols; c++)
            if (_cells[c, row] != null)
               _cells[c, row].Border = Border.Below;
      }

      /// <summary>
      /// Stores the given cell objects themselves, not copies, and returns the same codes as the
      /// text overload.
      /// </summary>
      public int AddRow(PrintableTableCell[] row)
      {
         if (_countRows >= _maxRows)
            return -1;

         if (row.Length != _countCols)
            return -2;

         for (int c = 0; c < _countCols; c++)
            _cells[c, _countRows] = row[c];

         _countRows++;
         
         return _countRows - 1;
      }

      /// <summary>
      /// Only the first cell exists, and it spans every column; the rest stay null.
      /// </summary>
      public int AddFullSpannedLine(string text)
      {
         PrintableTableCell[] row = new PrintableTableCell[ColCount];
         row[0] = new PrintableTableCell
         {
            Text = text, 
            ColSpan = ColCount
         };

         return AddRow(row);
      }

      /// <summary>
      /// Only lowers the count, clamped at 0; the cells stay in their slots until the next rows
      /// added overwrite them.
      /// </summary>
      public void RemoveRows(int numberOfRowsToBeRemoved)
      {
         _countRows -= numberOfRowsToBeRemoved;
         if (_countRows < 0)
         {
            _countRows = 0;
         }
      }

      public void RemoveRow()
      {
         RemoveRows(1);
      }

      /// <summary>
      /// Shifts later columns and their cells one place to the left; the last former slot keeps its
      /// old contents.
      /// </summary>
      public void RemoveColumn(int columnToRemove)
      {
         if (columnToRemove >= _countCols || columnToRemove < 0)
            throw new IndexOutOfRangeException(String.Format("Argument {0} should be >= 0 and < {1}.",
                                                          nameof(columnToRemove), _countCols));

         for (int c = columnToRemove + 1; c < _countCols; c++)
         {
            _cols[c - 1] = _cols[c];
            for (int r = 0; r < _countRows; r++)
               _cells[c - 1, r] = _cells[c, r];
         }
         _countCols--;
      }

      public PrintableTableCell[] GetLastRow()
      {
         if (_countRows == 0)
            throw new IndexOutOfRangeException("Table is empty. There is no last row.");

         var row = _countRows - 1;

         return GetRow(row);
      }

      /// <summary>
      /// Returns a new array that holds the table's own cell objects, so changing them changes the
      /// table.
      /// </summary>
      public PrintableTableCell[] GetRow(int row)
      {
         if (row >= _countRows || row < 0)
            throw new IndexOutOfRangeException(String.Format("Argument {0} should be >= 0 and < {1}.", nameof(row), _countRows));

         PrintableTableCell[] cells = new PrintableTableCell[_countCols];
         for (int c = 0; c < _countCols; c++)
            cells[c] = _cells[c, row];

         return cells;
      }

      public int ColCount
      {
         get { return _countCols; }
      }

      public int RowCount
      {
         get { return _countRows; }
      }

      public string Style
      {
         get { return _style; }
         set { _style = value; }
      }

      #endregion
   }
}
