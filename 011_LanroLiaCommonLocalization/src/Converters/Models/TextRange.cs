using System.Diagnostics;

namespace LanroLia.Common.Localization.Converters.Models;

/// <summary>A simple text piece of a cell.</summary>
[DebuggerDisplay("{Text}|{Formatting.DebugToString()}")]
internal sealed class TextRange
{
  /// <summary>Simple text in this range.</summary>
  public string Text { get; set; }

  /// <summary>Formatting of this range. <c>null</c> if default.</summary>
  public TextFormatting Formatting { get; set; }
}
