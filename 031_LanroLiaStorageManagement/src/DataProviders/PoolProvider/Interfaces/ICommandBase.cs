/*
 * Declares an empty interface; implementers take on no members.
 */
namespace LanroLia.Storage.Management.DataProviders.PoolProvider.Interfaces
{
    public interface ICommandBase
    {
    }
}
