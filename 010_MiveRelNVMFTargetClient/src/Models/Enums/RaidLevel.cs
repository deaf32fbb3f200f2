namespace Spdk.Client.Models.Enums
{
    /// <summary>
    /// RAID levels of an SPDK raid bdev; the names are the values the target takes.
    /// </summary>
    public enum RaidLevel
    {
        raid0,
        concat
    }
}
