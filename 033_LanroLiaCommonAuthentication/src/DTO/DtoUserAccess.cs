using LanroLia.DTO;
using UserManagement.DTO;

namespace LanroLia.Common.Authentication.DTO;

/// <summary>
/// User Access, extended object containing specific details about user access to certain application
/// </summary>
public class DtoUserAccess : DtoUserIdentity
{

    #region Properties
    /// <summary>
    /// User role in the application / domain
    /// </summary>
    public string Role { get; set; }

    /// <summary>
    /// UID of the session generated for the current user
    /// </summary>
    public string SessionUid { get; set; }

    /// <summary>
    /// Domain of the user in the application, given when the access is built
    /// </summary>
    public new string DomainName { get; set; }
    #endregion

    /// <summary>
    /// Default constructor
    /// </summary>
    public DtoUserAccess()
    {
    }

    /// <summary>
    /// Constructor to build user access based on identity data
    /// </summary>
    /// <param name="user"></param>
    /// <param name="role"></param>
    /// <param name="domain"></param>
    /// <param name="sessionUid"></param>
    public DtoUserAccess(DtoUserIdentity user, string role, string domain, string sessionUid)
    {
        // Copies the identity field by field, so later changes to the source user do not reach
        // this object unless a field holds a shared reference. A property added to the identity
        // types is not carried over until it is listed here.
        Id = user.Id;
        Description = user.Description;
        Email = user.Email;
        Name = user.Name;
        ((DtoBase<string>)this).Uid = ((DtoBase<string>)user).Uid;
        AuthenticationType = user.AuthenticationType;
        EmailConfirmed = user.EmailConfirmed;
        FullName = user.FullName;
        IsAuthenticated = user.IsAuthenticated;
        // The password hash travels with the access object, so anything that serializes or logs it
        // also carries the hash.
        PasswordHash = user.PasswordHash;
        NormalizedUserName = user.NormalizedUserName;
        Role = role;
        // The domain argument is stored as DomainName, replacing whatever the source user held.
        DomainName = domain;
        SessionUid = sessionUid;
    }
}
