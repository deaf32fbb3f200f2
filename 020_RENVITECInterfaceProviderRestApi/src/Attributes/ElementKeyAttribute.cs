namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

/// <summary>
/// Models object key element attribute 
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class ElementKeyAttribute : Attribute
{
}
