/*
 * Immutable request that sets, for one user on a node, whether SSH connections are allowed and
 * whether the SSH service is enabled; the constructor fixes all three values.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    public class DtoSetUserSshParams
    {
        public DtoSetUserSshParams(DtoUserNodeIdentity userIdentity, bool allowSshConnection, bool enableSshService)
        {
            UserIdentity = userIdentity;
            AllowSshConnection = allowSshConnection;
            EnableSshService = enableSshService;
        }

        public DtoUserNodeIdentity UserIdentity { get; }
        public bool AllowSshConnection { get; }
        public bool EnableSshService { get; }
    }
}
