namespace LanroLia.Common.Localization.Converters.Models;

/// <summary>
/// Rows of one HTML table in document order; the first row is the header.
/// </summary>
internal sealed class Table
{
  public List<TableRow> Rows { get; } = new();

  public int RowCount => Rows.Count;

  /// <summary>First row, or null.</summary>
  public TableRow FirstRow => Rows.Count <= 0 ? null : Rows[0];
}
