/*
 * Outcome of a VMware plugin task: error text, context, cancel flag, resource id and reference, an
 * untyped value, an optional status and a numeric status code.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware
{
  [DataContract]
  public class TaskResultModel
  {
    [DataMember(Name = "errorMessage")]
    public string ErrorMessage { get; set; }

    [DataMember(Name = "context")]
    public string Context { get; set; }

    [Required]
    [DataMember(Name = "isCanceled")]
    public bool IsCanceled { get; set; }

    [DataMember(Name = "resourceId")]
    public string ResourceId { get; set; }

    [DataMember(Name = "resourceReference")]
    public ModelObjectReference ResourceReference { get; set; }

    /// <summary>
    /// Typed as object, so the serializer writes whatever runtime value is stored.
    /// </summary>
    [DataMember(Name = "value")]
    public object Value { get; set; }

    /// <summary>
    /// Nullable, so it stays null until set, while StatusCode defaults to 0.
    /// </summary>
    [DataMember(Name ="status")]
    public TaskResulStatustEnum? Status { get; set; }

    [DataMember(Name ="statusCode")]
    public int StatusCode { get; set; }

    public TaskResultModel() : base()
    {
    }
  }
}
