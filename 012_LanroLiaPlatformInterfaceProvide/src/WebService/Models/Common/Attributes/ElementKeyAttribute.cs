namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;

/// <summary>
/// Models object key element attribute 
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class ElementKeyAttribute : Attribute
{
}
