/*
 * Event payload for a removed user, holding its identity, which may be null.
 */
using System;
using UserManagement.DTO;

namespace AccountProvider.Models
{
    public class UserRemovedEventArgs : EventArgs
    {
        public IUserIdentity? User { get; set; }
    }
}
