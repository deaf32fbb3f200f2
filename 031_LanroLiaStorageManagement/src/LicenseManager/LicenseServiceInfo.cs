using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage;

namespace LanroLia.Storage.Management.LicenseManager
{
    /// <summary>
    /// What the licence service reports about the licence of this node; License is null when none
    /// is installed.
    /// </summary>
    public class LicenseServiceInfo
    {
        public bool LicenseInstalled { get; set; }

        public MiverelStorageNodeLicense License { get; set; }
    }

    /// <summary>
    /// The licence service's answer to a licence file; Message carries its reason.
    /// </summary>
    public class ActivateLicenseOperationResult
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public DetailedResult DetailedResult { get; set; }
    }

    /// <summary>
    /// The licence features the storage engine reads.
    /// </summary>
    public class MiverelLicense
    {
        public bool SpdkNvmfAllowed { get; set; }
    }

    /// <summary>
    /// A licence file as the storage service reads it.
    /// </summary>
    public class LicenseFileInfo
    {
        public bool Valid { get; set; }
        public string Message { get; set; }
    }
}
