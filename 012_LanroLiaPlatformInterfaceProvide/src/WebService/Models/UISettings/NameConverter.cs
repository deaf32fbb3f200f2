using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;

/// <summary>Delegates property name conversion for field list display.</summary>
/// <param name="objType">The type of the object owning the property.</param>
/// <param name="propertyName">The name of the property.</param>
/// <returns>Converted property name.</returns>
public delegate string NameConverter(Type objType, string propertyName);
