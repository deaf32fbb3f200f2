/*
 * Event payload for an added user, holding its identity and an optional password.
 */
using System;
using UserManagement.DTO;

namespace AccountProvider.Models
{
    public class UserAddedEventArgs : EventArgs
    {
        public IUserIdentity? User { get; set; }
        
        public string? Password { get; set; }
    }
}
