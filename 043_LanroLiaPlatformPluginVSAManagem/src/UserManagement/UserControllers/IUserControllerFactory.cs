using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserControllers
{
    /// <summary>
    /// Creates <see cref="IUserController" /> instances
    /// </summary>
    internal interface IUserControllerFactory
    {
        /// <summary>
        /// Creates instance
        /// </summary>
        /// <returns>Created <see cref="IUserController" /> instnace</returns>
        IUserController Create();
    }
}
