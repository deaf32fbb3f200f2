using LanroLia.Common.Command;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.Platform
{
    /// <summary>
    /// Wraps a plugin command response in the API's async operation result, keyed by the task id.
    /// </summary>
    public static class CommandHelper
    {
        public static AsyncOperationResult CreateOperationResult(CommandResponse response)
        {
            // Throws if response is null, because the response is read without a check; a command the
            // plugin service refused (no task) throws with its error.
            if (response.IsFailed())
            {
                throw new CommandExecutionException(response.ErrorMessage.TrimEnd());
            }
            AsyncOperationResult operationResult = new AsyncOperationResult(response.TaskId);
            return operationResult;
        }
    }
}
