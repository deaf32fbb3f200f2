/*
 * Enumerates pool configuration element kinds, with None as the zero default.
 */
namespace LanroLia.Storage.Management.Pools
{
    internal enum ConfigEntity
    {
        None,
        Pool,
        Group,
        Disk,
        Spare,
        SpareInGroup
    }
}
