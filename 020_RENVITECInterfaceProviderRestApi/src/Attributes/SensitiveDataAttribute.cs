namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

/// <summary>
/// Marks a member whose value is sensitive (a password).
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class SensitiveDataAttribute : Attribute
{
}
