/*
 * Request body naming, under the virtualVolume key, the virtual volume whose disk association is
 * checked.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class CheckDiskAssociatedParams
  {
    [DataMember(Name = "virtualVolume")]
    public string VirtualVolume { get; set; }
  }
}
