/*
 * Declares asynchronous generation of a storage pool name.
 */
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage
{
    public interface IPoolNameGenerator
    {
        Task<string> GenerateNameAsync();
    }
}
