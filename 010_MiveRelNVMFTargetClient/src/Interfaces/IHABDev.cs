namespace Spdk.Client.Interfaces
{
    /// <summary>
    /// Marks a block device that is the HA device of a pair.
    /// </summary>
    public interface IHABDev
    {
    }
}
