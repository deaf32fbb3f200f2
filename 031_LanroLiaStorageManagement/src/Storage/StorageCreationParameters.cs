/*
 * Holds settings for creating storage: the block size and whether reflinking is enabled.
 */
namespace LanroLia.Storage.Management.Storage
{
    internal class StorageCreationParameters
    {
        public int BlockSize { get; set; }
        public bool EnablesReflinking { get; set; }
    }
}
