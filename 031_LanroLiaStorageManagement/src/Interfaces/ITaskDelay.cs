/*
 * Abstraction over an asynchronous delay in milliseconds, which lets waits be substituted.
 */
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Interfaces
{
    public interface ITaskDelay
    {
        Task WaitAsync(int milliseconds);
    }
}
