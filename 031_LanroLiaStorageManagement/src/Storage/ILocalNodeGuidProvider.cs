/*
 * Declares one method that returns the local node's unique id as a string.
 */
namespace LanroLia.Storage.Management.Storage
{
    internal interface ILocalNodeGuidProvider
    {
        string GetUid();
    }
}
