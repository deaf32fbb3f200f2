/*
 * Declares lookup of platform services, limited to reference types implementing IPlatformService.
 */
namespace LanroLia.Common.Configuration
{
    public interface IPlatformServiceProvider
    {
        T GetService<T>() where T : class, IPlatformService;
    }
}
