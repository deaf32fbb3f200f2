using System;
using System.Collections.Generic;
using UserManagement.DTO;

namespace RoleBasedAccessControlProvider
{
    /// <summary>
    /// A user of an account system as the access control knows it; Uid is the access record's id
    /// (empty while the user is not registered).
    /// </summary>
    public class UserIdentity : IUserIdentity<string>
    {
        public string Uid { get; }
        public string Id { get; }
        public string Name { get; }
        public string OriginSystem { get; }

        public UserIdentity(string uid, string id, string name, string originSystem)
        {
            Uid = uid;
            Id = id;
            Name = name;
            OriginSystem = originSystem;
        }
    }

    /// <summary>
    /// Users are the same when their ids are.
    /// </summary>
    public class UserIdentityIEqualityComparer : IEqualityComparer<IUserIdentity>
    {
        public bool Equals(IUserIdentity x, IUserIdentity y)
            => ReferenceEquals(x, y) || (x != null && y != null && x.Id == y.Id);

        public int GetHashCode(IUserIdentity obj) => obj.Id?.GetHashCode() ?? 0;
    }
}
