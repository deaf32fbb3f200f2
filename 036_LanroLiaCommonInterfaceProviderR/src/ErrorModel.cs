/*
 * Carries an error code and message for a REST error response.
 */
namespace LanroLia.Common.Data.Model.Platform
{
    /// <summary>
    /// Error body of a REST response.
    /// </summary>
    public class ErrorModel
    {
        /// <summary>
        /// Values are numbered from zero in declared order, so ERR_INTERNAL_SERVER is 0; inserting
        /// or reordering members changes the number that any numeric serialization of ErrorCode
        /// produces.
        /// </summary>
        public enum ErrorCodeEnum
        {
            ERR_INTERNAL_SERVER,
            ERR_INVOCATION,
            ERR_INVALID_FORMAT,
            ERR_INVALID_INPUT,
            ERR_MISSING_PARAMETERS,
            ERR_REQUIRED_AUTHENTICATION,
            ERR_NO_ACCESS_RIGHS,
            ERR_INSUFFICIENT_PERMISSIONS,
            ERR_NOT_EXIST_STATE,
            ERR_NOT_IMPLEMENTED,
            PluginNotInstalled,
            PluginServiceUnavailable
        }

        public ErrorCodeEnum ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
