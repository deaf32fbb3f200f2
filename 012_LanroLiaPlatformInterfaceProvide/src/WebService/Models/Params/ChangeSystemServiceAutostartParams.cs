/*
 * Request body that sets a system service's autostart state; the state key must be present when
 * deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class ChangeSystemServiceAutostartParams
  {
    [DataMember(Name = "state", IsRequired = true)]
    public SystemServiceAutostartStateEnum NewState { get; set; }
  }
}
