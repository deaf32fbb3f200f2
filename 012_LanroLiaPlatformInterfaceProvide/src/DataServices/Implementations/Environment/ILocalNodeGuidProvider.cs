/*
 * Declares an internal source of the local node's unique id as a string.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Environment
{
    internal interface ILocalNodeGuidProvider
    {
        string GetUid();
    }
}
