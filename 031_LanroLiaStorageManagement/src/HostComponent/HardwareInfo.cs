/*
 * Snapshot of host hardware as returned by IHostComponent.GetHardwareInfo, covering the machine,
 * storage controller, CPUs, BIOS, BMC and drives.
 */
using LanroLia.Storage.Management.DTO;


namespace LanroLia.Storage.Management.HostComponent;

public class HardwareInfo
{
    public string Description { get; set; }
    public string Manufacturer { get; set; }
    public string MachineModel { get; set; }
    public string StorageCntlModel { get; set; }
    public string StorageCntlFirmware { get; set; }
    public string StorageCntlDriver { get; set; }
    /// <summary>
    /// Cache size in megabytes as an int; it is 0 both when unset and when reported as zero.
    /// </summary>
    public int StorageCntlCacheMB { get; set; }
    public int CPUNum { get; set; }
    public string CPUModels { get; set; }
    public string CPUArchitecture { get; set; }
    /// <summary>
    /// Uses StatusCode, so an unset controller status reads as Success (0).
    /// </summary>
    public StatusCode StorageCntlStatus { get; set; }
    public string BIOSVersion { get; set; }
    public Bmc BMC { get; set; }
    public int PhysicalDrivesNum { get; set; }
    public string PhysicalDrivesModels { get; set; }
    public int DisksTotalSlots { get; set; }
}
