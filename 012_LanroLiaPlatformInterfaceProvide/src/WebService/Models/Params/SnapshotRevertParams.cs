/*
 * Request body naming, by the snake_case snapshot_id key, the snapshot to revert to.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class SnapshotRevertParams
  {
    [DataMember(Name = "snapshot_id")]
    public string SnapshotId { get; set; }
  }
}
