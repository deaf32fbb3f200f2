/*
 * Holds the values bound from PersistStorageSettings, only the database file name.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Database
{
    public class PersistStorageDefaultSettings
    {
        public string PluginDataBaseFileName { get; set; }
    }
}
