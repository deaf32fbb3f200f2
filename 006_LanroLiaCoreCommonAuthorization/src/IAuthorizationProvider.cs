namespace LanroLia.Core.Common.Authorization
{
    /// <summary>
    /// Authorizes users and roles for resources and holds the access rules the components register.
    /// </summary>
    public interface IAuthorizationProvider : IAuthorization, IPermissionsConfigurator
    {
    }
}
