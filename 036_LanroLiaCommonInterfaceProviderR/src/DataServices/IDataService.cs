namespace LanroLia.Common.InterfaceProvider.Rest.DataServices
{
    /// <summary>
    /// A service the controllers of a REST provider work through; registered with RegisterDataService.
    /// </summary>
    public interface IDataService
    {
    }

    /// <summary>
    /// Base of the data services.
    /// </summary>
    public abstract class DataServiceBase : IDataService
    {
    }

    /// <summary>
    /// Hands out the registered data services.
    /// </summary>
    public interface IDataServiceRepository
    {
        /// <summary>
        /// The registered service of type T, or null.
        /// </summary>
        T GetDataService<T>() where T : class, IDataService;
    }
}
