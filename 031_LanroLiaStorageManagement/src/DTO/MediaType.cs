/*
 * Disk media kind; SSD has value 0, so it is the default.
 */
namespace LanroLia.Storage.Management.DTO
{
    #region Enums

    public enum MediaType
    {
        SSD,
        HDD
    }
    #endregion
}
