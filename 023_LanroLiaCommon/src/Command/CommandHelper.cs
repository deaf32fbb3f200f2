using LanroLia.Common.DTO;

namespace LanroLia.Common.Command
{
    public static class CommandHelper
    {
        /// <summary>
        /// The value of the operation result a command returned; null when there is none or it is not a T.
        /// </summary>
        public static T GetOperationResultValue<T>(CommandResponse response) where T : class
        {
            return response?.GetResult<DtoOperationResult>()?.Value as T;
        }
    }
}
