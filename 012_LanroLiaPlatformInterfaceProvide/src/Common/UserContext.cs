/*
 * Plain user identity record with id, name, origin system, role, host name and session uid,
 * exposed through both IUserIdentity contracts.
 */
using UserManagement.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common;

public class UserContext : IUserIdentity, IUserIdentity<string>
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string OriginSystem { get; set; }
    public string Role { get; set; }
    public string HostName { get; set; }

    public string SessionUid { get; set; }
}
