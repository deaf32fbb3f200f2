/*
 * Plain holder pairing a storage host's Id with its Name.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.VSA
{
    internal class StorageHostInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
