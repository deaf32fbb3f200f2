using LanroLia.Common.Configuration;
using LanroLia.Core.Common.Authorization.DTO;
using UserManagement.DTO;

namespace LanroLia.Common.Services;

/// <summary>
/// Сервис для проверки доступа к командам группы ограниченной по ролям
/// </summary>
public interface IPermissionAuthorizationService : IPlatformService
{
    /// <summary>
    /// Checks whether the user may run the named command of the given plugin.
    /// </summary>
    bool Authorize(IUserIdentity user, string pluginId, string commandName);

    /// <summary>
    /// Same check, made directly for a role name instead of a user.
    /// </summary>
    bool Authorize(string userRole, string pluginId, string commandName);

    /// <summary>
    /// Registers the roles allowed for a command, used by later Authorize calls.
    /// </summary>
    void AddAccessRule(DtoCommandResourceDescription commandResourceDescription);
}
