/*
 * Adjusts how Newtonsoft.Json writes text into a StringWriter. In compact mode it adds a space
 * after each comma and after each property name's colon. In indented mode a flag suppresses single
 * newline-and-indent steps: the one after the outermost opening bracket, and the one before a
 * closing bracket. Start, end and delimiter overrides set or clear the flag, and WriteIndent
 * consumes it.
 */
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace LanroLia.Common.Log.Internal;

/// <summary>
/// The custom implementation of <see cref="JsonTextWriter"/> class.
/// </summary>
/// <remarks>
/// This implementation is only used with pretty JSON formatting.
/// </remarks>
[DebuggerStepThrough]
internal sealed class CustomJsonTextWriter : JsonTextWriter
{
    /// <summary>
    /// Same writer the base writes to, so direct writes land in order in the same output.
    /// </summary>
    private readonly StringWriter _writer;
    /// <summary>
    /// When true, the next WriteIndent call writes nothing and clears the flag.
    /// </summary>
    private bool _skipWriteIndent;

    public CustomJsonTextWriter(StringWriter writer) : base(writer)
    {
        _writer = writer;
    }

    protected override void WriteValueDelimiter()
    {
        // In compact mode ", " replaces the base's bare comma.
        if (Formatting == Formatting.None)
        {
            _writer.Write(", ");
            return;
        }

        // A delimiter cancels any pending skip, so the next element still gets its newline and
        // indent.
        _skipWriteIndent = false;
        base.WriteValueDelimiter();
    }

    public override void WritePropertyName(string name)
    {
        base.WritePropertyName(name);

        if (Formatting == Formatting.None)
        {
            // The base has already written the name and colon, so this yields "name: value".
            _writer.Write(IndentChar);
        }
    }

    public override void WritePropertyName(string name, bool escape)
    {
        base.WritePropertyName(name, escape);

        if (Formatting == Formatting.None)
        {
            _writer.Write(IndentChar);
        }
    }

    public override void WriteStartObject()
    {
        // Top is 0 only before any container is open, so only the outermost start sets the flag.
        _skipWriteIndent = _skipWriteIndent || Top == 0;
        base.WriteStartObject();
    }

    public override void WriteStartArray()
    {
        _skipWriteIndent = _skipWriteIndent || Top == 0;
        base.WriteStartArray();
    }

    public override void WriteEndObject()
    {
        // Set only in indented mode, so base WriteEnd skips the indent before the closing bracket.
        _skipWriteIndent = Formatting == Formatting.Indented;
        base.WriteEndObject();
    }

    public override void WriteEndArray()
    {
        _skipWriteIndent = Formatting == Formatting.Indented;
        base.WriteEndArray();
    }

    protected override void WriteIndent()
    {
        if (_skipWriteIndent)
        {
            _skipWriteIndent = false;
            return;
        }

        base.WriteIndent();
    }
}
