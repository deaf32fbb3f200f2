using UserManagement.DTO;

namespace RemoteNodeClient
{
    /// <summary>
    /// The user a call to a partner node is made for: its identity, role and the host it comes from.
    /// An empty context has no user.
    /// </summary>
    public class UserContext : IUserIdentity<string>
    {
        public string Id { get; }
        public string Name { get; }
        public string OriginSystem { get; }
        public string Role { get; }
        public string HostName { get; }

        public UserContext()
        {
        }

        public UserContext(string id, string name, string originSystem, string role, string hostName)
        {
            Id = id;
            Name = name;
            OriginSystem = originSystem;
            Role = role;
            HostName = hostName;
        }
    }
}
