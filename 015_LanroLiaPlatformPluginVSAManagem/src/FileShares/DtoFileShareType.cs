/*
 * Kind of file share, SMB or NFS; SMB is zero and the default.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum DtoFileShareType
{
    SMB = 0,
    NFS = 1,
}
