/*
 * Holds a user's identity from an origin system, plus an optional full name, email and creation
 * time. Id, Name, OriginSystem and Email are set only by the constructors. The three-argument form
 * leaves Email and FullName null. The identity-copying form takes Id, Name and OriginSystem from
 * another IUserIdentity.
 */
using System;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    public class User : IUserIdentity, IUserIdentity<string>
    {
        public string Id { get; }
        public string Name { get; }
        public string OriginSystem { get; }
        public string FullName { get; set; }
        public string Email { get; }
        public DateTime? CreationTime { get; set; }

        public User(string internalId, string name, string originSystem)
        {
            Id = internalId;
            Name = name;
            OriginSystem = originSystem;
        }

        public User(string internalId, string name, string originSystem, string fullname, string email) : this(internalId, name, originSystem)
        {
            FullName = fullname;
            Email = email;            
        }

        public User(IUserIdentity userIdentity, string fullname, string email, DateTime? creationTime) : this(
            userIdentity.Id, userIdentity.Name, userIdentity.OriginSystem, fullname, email)
        {
            CreationTime = creationTime;
        }
    }
}
