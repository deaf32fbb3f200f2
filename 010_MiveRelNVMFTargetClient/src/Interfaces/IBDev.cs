namespace Spdk.Client.Interfaces
{
    /// <summary>
    /// Provides basic information about a block device.
    /// </summary>
    public interface IBDev
    {
        string Name { get; set; }
    }
}
