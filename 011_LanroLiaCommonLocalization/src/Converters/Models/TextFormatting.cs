/*
 * Formatting flags plus an optional color and font name, with a private summary builder that the
 * debugger display calls.
 */
using System.Diagnostics;
using System.Text;

namespace LanroLia.Common.Localization.Converters.Models;

[DebuggerDisplay("{DebugToString()}")]
internal sealed class TextFormatting
{
  public bool IsBold { get; set; }
  public bool IsItalic { get; set; }
  public bool IsUnderline { get; set; }
  public bool IsStrikeout { get; set; }

  public string? TextColor { get; set; }
  public string? FontName { get; set; }

  private string DebugToString()
  {
    var sb = new StringBuilder(64);

    // Parts follow a fixed order, flags first, so bold with font "Serif" gives "b|f=Serif".
    if (IsBold) AddPart("b");
    if (IsItalic) AddPart("i");
    if (IsUnderline) AddPart("u");
    if (IsStrikeout) AddPart("s");

    if (FontName != null) AddPart("f=" + FontName);
    if (TextColor != null) AddPart("c=" + TextColor);

    return sb.Length == 0 ? "(no formatting)" : sb.ToString();

    void AddPart(string s)
    {
      // Only parts after the first get a leading pipe.
      if (sb.Length == 0)
        sb.Append(s);
      else
        sb.Append("|" + s);
    }
  }
}
