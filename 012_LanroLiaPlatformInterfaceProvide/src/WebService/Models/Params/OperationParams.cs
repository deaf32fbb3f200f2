/*
 * Generic base request naming an operation of enum type T and the node it targets.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class OperationParams<T>
  {
    /// <summary>
    /// Protected, so only subclasses construct it; one closing T over a non-enum such as string
    /// throws on construction.
    /// </summary>
    protected OperationParams()
    {
      // Check T only enum
      if (!typeof(T).IsEnum)
      {
        throw new Exception($"T must be enum.");
      }
    }

    [DataMember(Name = "operation_type")]
    public T OperationType { get; set; }

    [DataMember(Name = "target_node_id")]
    public string TargetNodeId { get; set; }
  }
}
