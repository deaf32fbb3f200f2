namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    /// <summary>
    /// Service for working with external data.
    /// </summary>
    public interface IExternalDataService
    {
        /// <summary>
        /// Get data.
        /// </summary>
        /// <returns>Data.</returns>
        object GetData();

        /// <summary>
        /// Save data.
        /// </summary>
        /// <param name="data">Data.</param>
        void SaveData(object data);
    }
}
