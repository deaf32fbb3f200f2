namespace Spdk.Client.Models.Enums
{
    /// <summary>
    /// How an SPDK logical volume store clears its base bdev; the names are the values the target takes.
    /// </summary>
    public enum LVStoreClearMethod
    {
        none,
        unmap,
        write_zeroes
    }
}
