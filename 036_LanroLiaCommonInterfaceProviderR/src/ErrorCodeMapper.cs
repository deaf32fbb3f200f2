/*
 * Turns an HTTP status code into a default error model and, optionally, its JSON text. The error
 * code is the first entry listed for the status in ErrorStatusCodes, or ERR_INTERNAL_SERVER when
 * the status is not listed. The message is the caller's text or, failing that, the status
 * description. When the caller gives no message and the status has no description, no model is
 * produced. The JSON variant serializes that model and passes on null unchanged.
 */
namespace LanroLia.Common.InterfaceProvider.Rest
{
    using LanroLia.Common.Data.Model.Platform;
    using LanroLia.Utils.Serialization;
    using System.Collections.Generic;
    using System.Linq;

    public class ErrorCodeMapper
    {
        /// <summary>
        /// Default messages, used only when the caller supplies no message of its own.
        /// </summary>
        public static Dictionary<int, string> StatusCodeDescriptions = new Dictionary<int, string> {
            {400, "Bad Request. The request body is malformed, incomplete or otherwise invalid"},
            {401, "Unauthorized. The authorization header has been expected but not found (or found but is expired)."},
            {403, "Forbidden. The user sending a request does not have adequate privileges to access one or more objects specified in the request."},
            {404, "Not Found. One or more resources specified in the request could not be found in the specified resource collection."},
            {500, "Internal Server Error. The request has been received but could not be completed because of an internal error at the server side."},
            {501, "Not Implemented. The server does not support the functionality required to fulfill the request."},
            {503, "Service Unavailable. The server cannot handle the request (because it is overloaded or down for maintenance)."},
        };

        /// <summary>
        /// Only the first code of each array is picked by ToDefaultError, so order matters: 500
        /// yields ERR_INTERNAL_SERVER, not ERR_INVOCATION. Every array must be non-empty, since
        /// First() throws on an empty sequence.
        /// </summary>
        public static Dictionary<int, IEnumerable<ErrorModel.ErrorCodeEnum>> ErrorStatusCodes = new Dictionary<int, IEnumerable<ErrorModel.ErrorCodeEnum>> {
            {400, new ErrorModel.ErrorCodeEnum[] { ErrorModel.ErrorCodeEnum.ERR_INVALID_FORMAT, ErrorModel.ErrorCodeEnum.ERR_INVALID_INPUT }},
            {401, new ErrorModel.ErrorCodeEnum[] { ErrorModel.ErrorCodeEnum.ERR_REQUIRED_AUTHENTICATION }},
            {403, new ErrorModel.ErrorCodeEnum[] { ErrorModel.ErrorCodeEnum.ERR_NO_ACCESS_RIGHS, ErrorModel.ErrorCodeEnum.ERR_INSUFFICIENT_PERMISSIONS }},
            {404, new ErrorModel.ErrorCodeEnum[] { ErrorModel.ErrorCodeEnum.ERR_NOT_EXIST_STATE, ErrorModel.ErrorCodeEnum.ERR_MISSING_PARAMETERS }},
            {500, new ErrorModel.ErrorCodeEnum[] { ErrorModel.ErrorCodeEnum.ERR_INTERNAL_SERVER, ErrorModel.ErrorCodeEnum.ERR_INVOCATION }},
            {501, new ErrorModel.ErrorCodeEnum[] { ErrorModel.ErrorCodeEnum.ERR_NOT_IMPLEMENTED }},
            {503, new ErrorModel.ErrorCodeEnum[] { ErrorModel.ErrorCodeEnum.ERR_INVOCATION }}
        };

        public static ErrorModel ToDefaultError(int statusCode, string message = null)
        {
            ErrorModel ret = null;
            // Fallback for statuses missing from ErrorStatusCodes, e.g. 418.
            ErrorModel.ErrorCodeEnum err = ErrorModel.ErrorCodeEnum.ERR_INTERNAL_SERVER;

            if (ErrorStatusCodes.TryGetValue(statusCode, out IEnumerable<ErrorModel.ErrorCodeEnum> errr))
            {
                err = errr.First();
            }
            // A non-empty caller message short-circuits the lookup and is kept. Otherwise
            // TryGetValue overwrites message. For example, ToDefaultError(418) returns null, while
            // ToDefaultError(418, "x") returns ERR_INTERNAL_SERVER with message "x".
            if (!string.IsNullOrEmpty(message) || StatusCodeDescriptions.TryGetValue(statusCode, out message))
            {
                ret = new ErrorModel
                {
                    ErrorCode = err,
                    Message = message
                };
            }
            return ret;
        }

        public static string ToDefaultErrorJson(int statusCode, string message = null)
        {
            string ret = null;

            var err = ToDefaultError(statusCode, message);
            // A null model means no message could be found, and the method then returns null
            // instead of serialized JSON.
            if (err != null)
            {
                ret = JsonSerializationHelper.ToJsonNew(err);
            }
            return ret;
        }
    }
}
