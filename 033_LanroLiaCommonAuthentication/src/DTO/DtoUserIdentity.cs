using System.Security.Claims;
using UserManagement.DTO;

namespace LanroLia.Common.Authentication.DTO;

/// <summary>
/// User identity
/// </summary>
public class DtoUserIdentity : DtoUser, IUserIdentity<string>, IUserIdentity
{
    /// <summary>
    /// Source of authentication. Can be external (i.e Azure AD) or local
    /// <remarks>Domain logic must ensure that password is changeable only for users with local provider</remarks>
    /// </summary>
    public string OriginSystem => AuthenticationType;

    /// <summary>
    /// Full (display) name of the user
    /// </summary>
    public string FullName { get; set; }

    /// <summary>
    /// Default constructor
    /// </summary>
    public DtoUserIdentity()
    {
    }
}
