using UserManagement.DTO;

namespace AccessControlProvider;

/// <summary>
/// Provides authorization for resource identity operations.
/// </summary>
public interface IAuthorization {
    /// <summary>
    /// Authorizes the specified operation.
    /// </summary>
    /// <param name="userIdentity">The user identity.</param>
    /// <param name="resourceIdentity">The resource identity.</param>
    /// <returns><c>true</c> if the operation is authorized; otherwise <c>false</c>.</returns>
    bool Authorize(IUserIdentity userIdentity, IResourceIdentity resourceIdentity);
    /// <summary>
    /// Same check keyed by a role name rather than a user identity.
    /// </summary>
    bool Authorize(string userRole, IResourceIdentity resourceIdentity);
    /// <summary>
    /// Role name for the user, suitable for passing to the role-based Authorize overload.
    /// </summary>
    string GetUserRole(IUserIdentity user);
}
/// <summary>
/// Configurator is used to register resource permissions for commands.
/// </summary>
public interface IPermissionsConfigurator {
    /// <summary>
    /// Registers the resource permission.
    /// </summary>
    /// <param name="commandDescription">The command description.</param>
    void RegisterResourceAccessRules(DtoCommandResourceDescription commandDescription);
    /// <summary>
    /// Registers the resource permissions.
    /// </summary>
    /// <param name="commandsDescriptions">The command descriptions.</param>
    void RegisterResourceAccessRules(IEnumerable<DtoCommandResourceDescription> commandsDescriptions);
}
