/*
 * Holds the message text constant reported when an operation succeeds.
 */
using LanroLia.Common.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.ErrorManagement
{
    class SuccessMessages
    {
        public const string MSG_SUCCESS_OPERATION = "Success";
    }
}
