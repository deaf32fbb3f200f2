/*
 * Request body selecting a host power action, read from the snake_case power_action key.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class HostPowerStateParam
  {
    [DataMember(Name = "power_action")]
    public HostPowerActionType PowerAction { get; set; }
  }
}
