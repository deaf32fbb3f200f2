namespace LanroLia.Common.Configuration
{
    /// <summary>
    /// Marks a core platform service that can be requested through <see cref="IPlatformServiceProvider"/>.
    /// </summary>
    public interface IPlatformService
    {
    }
}
