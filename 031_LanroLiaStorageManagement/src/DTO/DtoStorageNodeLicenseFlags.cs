/*
 * Settable switches, one per storage node feature, that stay false until assigned. The class holds
 * no logic of its own.
 */
namespace LanroLia.Storage.Management.DTO;

public class DtoStorageNodeLicenseFlags
{
    public bool FileServicesAllowed { get; set; }

    public bool VcenterPluginAllowed { get; set; }

    public bool BackupRepoAllowed { get; set; }

    public bool SwVsanAllowed { get; set; }

    public bool SpdkNvmfAllowed { get; set; }

    public bool VtlAllowed { get; set; }

    public bool HaAllowed { get; set; }
}
