namespace LanroLia.Common.InterfaceProvider.Rest.DataServices
{
    /// <summary>
    /// Stub data of a provider run without its backend, kept per object route.
    /// </summary>
    public interface IStubDataProvider
    {
        /// <summary>
        /// The data stored for the route, or default when there is none.
        /// </summary>
        T LoadData<T>(string objectRoute);

        void SaveData<T>(string objectRoute, T data);
    }
}
