/*
 * Declares a parameterless method that resolves the storage node's name.
 */
namespace LanroLia.Storage.Management.Storage
{
    public interface IStorageNodeNameResolver
    {
        string GetName();
    }
}
