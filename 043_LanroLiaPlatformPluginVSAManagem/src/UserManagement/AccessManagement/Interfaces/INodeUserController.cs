using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces
{
    /// <summary>
    /// Unify access to entities on node
    /// </summary>
    internal interface INodeUserController : IUserController
    {
        /// <summary>
        /// Identifies the node whose users this controller manages.
        /// </summary>
        string NodeId { get; }
    }
}
