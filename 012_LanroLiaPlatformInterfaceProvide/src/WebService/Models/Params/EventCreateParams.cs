/*
 * Request body for creating an event with severity, source, entity type, entity name and
 * description, all marked required.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class EventCreateParams
  {
    [Required]
    [DataMember(Name = "severity")]
    public SeverityType Severity { get; set; }

    [Required]
    [DataMember(Name = "source")]
    public SourceType Source { get; set; }

    [Required]
    [DataMember(Name = "entity")]
    public EntityType Entity { get; set; }

    /// <summary>
    /// The empty default still fails [Required], since empty strings are rejected by default, so an
    /// omitted entityName fails validation.
    /// </summary>
    [Required]
    [DataMember(Name ="entityName")]
    public string EntityName { get; set; } = string.Empty;

    [Required]
    [DataMember(Name = "description")]
    public string Description { get; set; } = string.Empty;
  }
}
