/*
 * Ties a user identity to a node; the node id defaults to an empty string.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    public class DtoUserNodeIdentity : DtoUserIdentity
    {       
        public string NodeId { get; set; } = string.Empty;
    }
}
