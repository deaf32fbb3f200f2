/*
 * Supplies a command context for work the service starts itself, and lets any command context
 * yield the user on whose behalf partner nodes are called. The service context keeps its user,
 * builds metadata from that user with a fresh uid and a private key/value store, and can't be
 * cancelled. The extension returns that user directly for this context, and for any other context
 * rebuilds a user from the caller fields of its metadata.
 */
using System.Threading;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Task;
using RemoteNodeClient;

namespace LanroLia.Storage.Management.Helpers.CommandContext
{
    /// <summary>
    /// The context of a command that the service runs on its own behalf, as the given (service) user.
    /// </summary>
    public class ServiceCommandContext : ICommandContext
    {
        public ServiceCommandContext(UserContext user)
        {
            User = user;
            Metadata = new ServiceCommandMetadata(user);
        }

        public UserContext User { get; }

        public ICommandMetadata Metadata { get; }

        /// <summary>
        /// CancellationToken.None is never cancelled, so work under this context runs to
        /// completion.
        /// </summary>
        public CancellationToken CancelToken => CancellationToken.None;

        /// <summary>
        /// A Progress with no handler attached, so nothing observes the reports sent here.
        /// </summary>
        public IProgress<ITaskProgress> TaskProgress { get; } = new Progress<ITaskProgress>();

        private class ServiceCommandMetadata : ICommandMetadata
        {
            private readonly Dictionary<string, string> _data = new Dictionary<string, string>();

            public ServiceCommandMetadata(UserContext user)
            {
                CallerID = new CallerId(user);
                // The null-conditional reads keep a null user from failing here; the caller fields
                // then stay null.
                CallerName = user?.Name;
                CallerRole = user?.Role;
                CallerHost = user?.HostName;
            }

            /// <summary>
            /// A new uid for each context, fixed for its lifetime.
            /// </summary>
            public string Uid { get; } = Guid.NewGuid().ToString();
            public CallerId CallerID { get; }
            public string CallerName { get; }
            public string CallerRole { get; }
            public string CallerHost { get; }
            public bool ReturnReference => true;
            public IReadOnlyDictionary<string, string> MetadataCollection => _data;

            /// <summary>
            /// Returns false when the key is already present, and the existing value is kept.
            /// </summary>
            public bool TryAddData(string key, string value) => _data.TryAdd(key, value);

            /// <summary>
            /// Only keys added earlier can be changed; for an unknown key nothing is added and
            /// false is returned.
            /// </summary>
            public bool TryChangeData(string key, string value)
            {
                if (!_data.ContainsKey(key))
                    return false;
                _data[key] = value;
                return true;
            }

            public bool TryGetData(string key, out string value) => _data.TryGetValue(key, out value);

            /// <summary>
            /// The DTO carries the uid, the data pairs, the caller id and the caller name; role and
            /// host are not copied.
            /// </summary>
            public DtoCommandMetadata GetDto() => new DtoCommandMetadata
            {
                Uid = Uid,
                MetadataCollection = _data.Select(p => new DtoNamedParameter(p.Key, p.Value)).ToList(),
                CallerId = CallerID.ToString(),
                CallerName = CallerName
            };
        }
    }

    public static class CommandContextExtensions
    {
        /// <summary>
        /// The user a command runs for, to call partner nodes on its behalf: the service user of a service command,
        /// else the caller that the command's metadata names.
        /// </summary>
        public static UserContext GetUserContext(this ICommandContext context)
        {
            if (context is ServiceCommandContext serviceContext)
                return serviceContext.User;
            var metadata = context?.Metadata;
            // A null context or null metadata gives an empty UserContext; otherwise the third
            // argument is passed as null.
            return metadata == null ? new UserContext()
                : new UserContext(metadata.CallerID?.ToString(), metadata.CallerName, null, metadata.CallerRole, metadata.CallerHost);
        }
    }
}
