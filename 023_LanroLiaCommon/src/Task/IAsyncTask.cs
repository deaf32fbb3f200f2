/*
 * Extends the async task contract with a typed command response as its result.
 */
using LanroLia.Common.Command;

namespace LanroLia.Common.Task
{
    public interface IAsyncTask<T> : IAsyncTask where T : class
    {
        CommandResponse<T> Result { get; }
    }
}
