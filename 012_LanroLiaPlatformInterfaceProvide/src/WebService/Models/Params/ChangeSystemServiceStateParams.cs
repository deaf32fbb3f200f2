/*
 * Request body for changing a system service's state, where the JSON field "action" carries the
 * requested start, stop or restart.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

[DataContract, Serializable]
public class ChangeSystemServiceStateParams
{
    #region Autoproperties

    [DataMember(Name = "action")]
    public SystemServiceStateEnum NewState { get; set; }

    #endregion
}
