/*
 * A table cell as an ordered list of text ranges; Text joins their strings and enumeration walks
 * the same list.
 */
using System.Diagnostics;

namespace LanroLia.Common.Localization.Converters.Models;

[DebuggerDisplay("{Text}")]
internal sealed class TableCell : IEnumerable<TextRange>
{
  /// <summary>Ranges which are textual (non-image).</summary>
  public List<TextRange> Ranges { get; set; } = new();

  /// <summary>Join of all ranges' text.</summary>
  public string Text
  {
    get
    {
      // Zero or one range skips concatenation; ranges "a" and "b" give "ab".
      switch (Ranges.Count)
      {
        case 0: return "";
        case 1: return Ranges[0].Text;
        default: return string.Concat(Ranges.Select(r => r.Text));
      }
    }
  }

  public IEnumerator<TextRange> GetEnumerator() => Ranges.GetEnumerator();
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Ranges.GetEnumerator();
}
