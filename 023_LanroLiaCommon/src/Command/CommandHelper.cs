using LanroLia.Common.DTO;
using LanroLia.DTO;

namespace LanroLia.Common.Command
{
    public static class CommandHelper
    {
        /// <summary>
        /// The value of the operation result a command returned; null when there is none or it is not a T. A failed
        /// result throws <see cref="CommandResultExecutionException"/> with its message and value.
        /// </summary>
        public static T GetOperationResultValue<T>(CommandResponse response) where T : class
        {
            var result = response?.GetResult<DtoOperationResultBase<string>>();
            if (result != null && !result.IsSuccess())
                throw result is DtoOperationResult operationResult ? new CommandResultExecutionException(operationResult) : new CommandExecutionException(result.Message);
            return result?.Value as T;
        }

        /// <summary>
        /// The same value, for callers that read a result whatever its status.
        /// </summary>
        public static T GetOperationResultValueWithoutValidation<T>(CommandResponse response) where T : class
        {
            return response?.GetResult<DtoOperationResultBase<string>>()?.Value as T;
        }

        public static DtoContainer GetOperationResultContainer(CommandResponse response)
        {
            return GetOperationResultValue<DtoContainer>(response);
        }

        public static IEnumerable<DtoContainer> GetOperationResultContainersList(CommandResponse response)
        {
            return GetOperationResultValue<DtoList>(response)?.GetItems<DtoContainer>();
        }
    }
}
