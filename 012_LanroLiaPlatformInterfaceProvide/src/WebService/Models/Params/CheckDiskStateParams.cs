/*
 * Request body that names, through the JSON field "diskName", the disk whose state should be
 * checked.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

[DataContract, Serializable]
public class CheckDiskStateParams
{
    #region Autoproperties

    [DataMember(Name = "diskName")]
    public string DiskName { get; set; }

    #endregion
}
