/*
 * Describes a storage appliance node: its address, login name, version, node name, capacity and
 * SSH public key.
 */
using LanroLia.DTO;


namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;

public class DtoStorageAppliance
    : DtoBase
{
    /// <summary>
    /// Stores nothing itself; reads and writes go to the inherited Uid, so the two always stay
    /// equal.
    /// </summary>
    public string NodeId
    {
        get => Uid;
        set => Uid = value;
    }
    public string Ip { get; set; } = null!;
    public string Username { get; set; } = null!;
    public string Version { get; set; } = null!;
    public string NodeName { get; set; } = null!;
    public long Capacity { get; set; }
    public string SShPublicKey { get; set; } = null!;
}
