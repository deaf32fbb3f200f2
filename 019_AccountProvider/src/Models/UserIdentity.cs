/*
 * Immutable user identity made of id, name and origin system, where equality depends only on Id.
 */
using UserManagement.DTO;

namespace AccountProvider.Models
{
    public class UserIdentity : IUserIdentity<string>
    {
        public string Id { get; }

        public string Name { get; }

        public string OriginSystem { get; }

        public UserIdentity(string id, string name, string originName)
        {
            Id = id;
            Name = name;
            OriginSystem = originName;
        }

        public override bool Equals(object? obj)
        {
            // Null and any object that is not a UserIdentity compare unequal; names and origin are
            // ignored, including for User subclasses.
            if (obj is not UserIdentity id)
                return false;

            else return id.Id == Id;
        }

        /// <summary>
        /// Hashes Id alone, so it stays consistent with Equals.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();
    }
}
