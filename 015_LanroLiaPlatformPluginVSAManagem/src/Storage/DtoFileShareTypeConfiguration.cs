/*
 * Share kinds that mirror DtoFileShareType value for value: SMB is zero and NFS is one.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum DtoFileShareTypeConfiguration
{
    SMB = 0,
    NFS = 1,
}
