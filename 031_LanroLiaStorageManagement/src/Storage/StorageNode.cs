/*
 * Models the storage nodes the manager knows. StorageNode holds the state every node has: id,
 * address, name, licence, availability and sync interfaces. SwStorageNode adds the port, login,
 * password, username and node type used to reach a node. Its constructor fills the shared base
 * properties, and GetDto copies the whole node into a DtoCommonStorageNode. SyncInterface is an
 * immutable pair of interface type and IP.
 */
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// A storage node the manager knows, with its licence as last read.
    /// </summary>
    public class StorageNode
    {
        public string Id { get; set; }
        public string Ip { get; set; }
        public virtual string Name { get; set; }
        public DtoStorageNodeLicense License { get; set; }
        public DtoAvailabilityStatusInfo AvailabilityStatusInfo { get; set; }
        /// <summary>
        /// The list starts empty, so nodes built without interfaces can be enumerated without a
        /// null check.
        /// </summary>
        public List<SyncInterface> SyncInterfaces { get; set; } = new List<SyncInterface>();
    }

    /// <summary>
    /// A node of the storage service with the credentials it is reached with; its name comes from
    /// the resolver.
    /// </summary>
    public class SwStorageNode : StorageNode
    {
        private readonly IStorageNodeNameResolver _nameResolver;

        public int Port { get; }
        public string Login { get; }
        public string Password { get; }
        /// <summary>
        /// The constructor does not set this, so GetDto sends null unless it is assigned
        /// afterwards.
        /// </summary>
        public string Username { get; set; }
        public DtoStorageNodeType Type { get; }

        public override string Name
        {
            // A resolver that returns a name overrides the stored one. The setter only changes the
            // stored value, so an assigned name shows only when there is no resolver or it returns
            // null.
            get => _nameResolver?.GetName() ?? base.Name;
            set => base.Name = value;
        }

        public SwStorageNode(string id, string ip, int port, string login, string password,
            IEnumerable<SyncInterface> syncInterfaces, IStorageNodeNameResolver nameResolver, DtoStorageNodeType type)
        {
            Id = id;
            Ip = ip;
            Port = port;
            Login = login;
            Password = password;
            // The given sequence is copied into a new list, and null becomes an empty list, so
            // GetDto's Select has a list to work on.
            SyncInterfaces = syncInterfaces?.ToList() ?? new List<SyncInterface>();
            _nameResolver = nameResolver;
            Type = type;
            // A new node reports Success with an empty message until its availability is read.
            AvailabilityStatusInfo = new DtoAvailabilityStatusInfo(DtoAvailabilityStatus.Success, string.Empty);
        }

        public DtoCommonStorageNode GetDto()
        {
            return new DtoCommonStorageNode
            {
                Id = Id,
                Username = Username,
                Ip = Ip,
                Login = Login,
                Password = Password,
                Port = Port,
                Type = Type,
                SyncInterfaces = SyncInterfaces.Select(p => new DtoCommonSyncInterface { InterfaceType = (int)p.Type, Ip = p.Ip }).ToList()
            };
        }
    }

    /// <summary>
    /// A synchronization or heartbeat address of a node.
    /// </summary>
    public class SyncInterface
    {
        public DtoSyncInterfaceType Type { get; }
        public string Ip { get; }

        public SyncInterface(DtoSyncInterfaceType type, string ip)
        {
            Type = type;
            Ip = ip;
        }
    }
}
