/*
 * Declares an internal class UserIdentity that has no members.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    class UserIdentity
    {

    }
}
