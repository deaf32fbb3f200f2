/*
 * Event codes backed by ulong and numbered 0 to 4 in declaration order.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Events {
    public enum EEventCode : ulong {
        UserLoggedIn = 0,
        UserLoggedOff = 1,
        AuthenticationFailed = 2,
        ChangeUserPassword = 3,
        CreateEvent = 4
    }
}
