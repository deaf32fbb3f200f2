/*
 * Keeps one arbitrary object under the fixed stub route ui/externalData, reading and overwriting
 * it whole through StubDataService.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
    public class StubExternalDataService : IExternalDataService
    {
        private const string _externalDataPath = @"ui/externalData";

        public object GetData()
        {
            // As object has no StubChangeDataIntervalAttribute, the stored data is never varied; a
            // missing file throws.
            return StubDataService.GetDataItem<object>(_externalDataPath);
        }

        public void SaveData(object data)
        {
            StubDataService.UpdateItem(_externalDataPath, data);
        }
    }
}
