/*
 * Defines the service-root document reported to vCenter: protocol version, version and build
 * strings, identity fields, and a nested appliance whose state travels as a string name. Both
 * classes carry the same id, name and description trio, where Id is required by DataAnnotations
 * while the serializer treats it as optional.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration
{
  [DataContract]
  public class ApplianceModel
  {
    /// <summary>
    /// StringEnumConverter writes the EnumMember values, so NormalEnum goes out as "Normal" instead
    /// of 2.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ApplianceStateEnum
    {
      /// <summary>
      /// Enum PreparingForUpgradeEnum for "PreparingForUpgrade".
      /// </summary>
      [EnumMember(Value = "PreparingForUpgrade")]
      PreparingForUpgradeEnum = 0,

      /// <summary>
      /// Enum WaitingForUpgradeEnum for "WaitingForUpgrade".
      /// </summary>
      [EnumMember(Value = "WaitingForUpgrade")]
      WaitingForUpgradeEnum = 1,

      /// <summary>
      /// Enum NormalEnum for "Normal".
      /// </summary>
      [EnumMember(Value = "Normal")]
      NormalEnum = 2
    }

    [DataMember(Name = "state")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ApplianceStateEnum ApplianceState { get; set; }

    /// <summary>
    /// [Required] fails validation for a null, empty or whitespace-only Id, while IsRequired =
    /// false still lets the key be missing during deserialization.
    /// </summary>
    [Required]
    [DataMember(Name = "id", IsRequired = false)]
    public virtual string Id { get; set; }

    [DataMember(Name = "name", IsRequired = false)]
    public virtual string Name { get; set; }

    [DataMember(Name = "description", IsRequired = false)]
    public virtual string Description { get; set; }
  }

  [DataContract]
  public class VCenterServiceRoot
  {
    /// <summary>
    /// No Name is given, so the key is the member name ProtocolVersion, unlike the camel-case keys
    /// around it.
    /// </summary>
    [DataMember]
    public string ProtocolVersion { get; set; }

    [DataMember(Name = "version", IsRequired = false)]
    public string Version { get; set; }

    [DataMember(Name = "build", IsRequired = false)]
    public string Build { get; set; }

    [DataMember(Name = "appliance", IsRequired = false)]
    public ApplianceModel Appliance { get; set; }

    [Required]
    [DataMember(Name = "id", IsRequired = false)]
    public virtual string Id { get; set; }

    [DataMember(Name = "name", IsRequired = false)]
    public virtual string Name { get; set; }

    [DataMember(Name = "description", IsRequired = false)]
    public virtual string Description { get; set; }
  }
}
