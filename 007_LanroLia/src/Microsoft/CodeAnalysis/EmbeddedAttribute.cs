namespace Microsoft.CodeAnalysis
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Marker type for the compiler's embedded attributes, kept out of coverage.
    /// </summary>
    [ExcludeFromCodeCoverage] // This is an internal implementation that is not meant to be used or seen by third-party users.
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
