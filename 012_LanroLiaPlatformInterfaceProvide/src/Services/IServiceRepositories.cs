/*
 * Locator that returns a service instance selected by its type parameter.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services {
    public interface IServiceRepositories {
        T GetService<T>();
    }
}
