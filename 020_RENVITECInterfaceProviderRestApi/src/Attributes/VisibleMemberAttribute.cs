/*
 * Attribute that marks a property or field with a display identifier, which defaults to
 * "IDS_UNKNOWN", and a visibility flag that starts as true.
 */
namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

/// <summary>
/// Model field/property attribute
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class VisibleMemberAttribute : Attribute
{
    public string Uid { get; }

    public bool IsVisible { get; set; } = true;

    public VisibleMemberAttribute(string uid = "IDS_UNKNOWN")
    {
        Uid = uid;
    }
}
