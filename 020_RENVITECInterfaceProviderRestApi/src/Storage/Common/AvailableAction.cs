/*
 * One action offered on a storage object. It records whether the action can run, its name, a
 * localization key for display and an integer group index, which is 0 when unset.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Common;

[DataContract]
public class AvailableAction
{
    #region Autoproperties

    [DataMember(Name = "available")]
    public bool Available { get; set; }

    [DataMember(Name = "action_name")]
    public string ActionName { get; set; }

    [DataMember(Name = "localization_key")]
    public string LocalizationKey { get; set; }

    [DataMember(Name = "group_index")]
    public int GroupIndex { get; set; }

    #endregion
}
