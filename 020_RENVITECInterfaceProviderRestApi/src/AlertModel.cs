/*
 * Carries one storage alert over REST and adds node, entity and description fields to ModelObject.
 * Each DataMember Name fixes the camel-case wire name, apart from the C# property name.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoStorageAlert.
/// </summary>
[DataContract, Serializable]
public class AlertModel : ModelObject
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "nodeName")]
    public string NodeName { get; set; }

    [DataMember(Name = "entity")]
    public AlertType Entity { get; set; }

    [DataMember(Name = "entityName")]
    public string EntityName { get; set; }

    [DataMember(Name = "description")]
    public string Description { get; set; }
}
