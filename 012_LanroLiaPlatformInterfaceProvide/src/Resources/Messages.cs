/*
 * Fixed result texts for commands: a generic failure, a refusal to reset outside stub mode, and a
 * success message.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Resources {
  public static class Messages {
    public const string ERR_MSG_UNEXPECTED_ERROR = "Command failed due to unexpected error";
    public const string ERR_MSG_RESET_FAILED_STUB_MODE_OFF = "Can't perfom reset when not in stub mode";
    public const string SUCCESS_MSG = "Success";
  }
}
