/*
 * Writes spreadsheet cell values by row and column, and sets column widths.
 */
#pragma warning disable 1591

namespace SolneTec.BusinessLayer.Export
{
	public interface IExcelDocument
	{
		void WriteCell(int row, int column, object value = null);
		void ColumnWidth(int column, int width);
	}
}
