namespace LanroLia.Common.Localization.Converters.Models;

/// <summary>
/// Enumerating a row yields its cells in list order. FirstCell and LastCell give null for an empty
/// row, but the indexer throws on an out-of-range index.
/// </summary>
internal sealed class TableRow : IEnumerable<TableCell>
{
  /// <summary>Cells which this row has.</summary>
  public List<TableCell> Cells { get; set; } = new();

  /// <summary>First cell, or null.</summary>
  public TableCell? FirstCell => Cells.Count <= 0 ? null : Cells[0];

  /// <summary>Last cell, or null.</summary>
  public TableCell? LastCell => Cells.Count <= 0 ? null : Cells[^1];

  /// <summary>Cell count.</summary>
  public int CellCount => Cells.Count;

  /// <summary>Gets cell at the index.</summary>
  public TableCell this[int index] => Cells[index];

  public IEnumerator<TableCell> GetEnumerator() => Cells.GetEnumerator();
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Cells.GetEnumerator();
}
