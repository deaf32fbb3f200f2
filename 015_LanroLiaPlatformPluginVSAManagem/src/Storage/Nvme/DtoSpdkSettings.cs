/*
 * SPDK settings: CPU masks as strings for general, polling and FTL work, allocated memory in
 * megabytes, and buffer pool counts.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Nvme
{
    public class DtoSpdkSettings : DtoBase
    {
        public string CpuMask { get; set; }
        public string PollingCpuMask { get; set; }
        public string FtlCpuMask { get; set; }
        public long AllocatedMemoryMb { get; set; }
        public long BufferLargePoolCount { get; set; }
        public long IoBufferSmallPoolCount { get; set; }
    }
}
