/*
 * Localization payload whose "strings" member maps resource keys to texts. JSON goes through
 * CustomPropertyConverter, and the dictionary starts empty instead of null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Newtonsoft.Json;

using LanroLia.Common.Data.Model;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.StubModels;

[Serializable]
[DataContract]
[JsonConverter(typeof(CustomPropertyConverter))]
public class StubAllResourcesLocalizationModel : ModelObject
{
    [DataMember(Name = "strings")]
    public Dictionary<string, string> ResourcesLocalizatiosDictionary { get; set; } = new ();
}
