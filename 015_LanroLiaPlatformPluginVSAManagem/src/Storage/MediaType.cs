/*
 * Disk media: SSD is zero and HDD is one.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum MediaType
{
    SSD = 0,
    HDD = 1
}
