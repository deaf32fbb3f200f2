using System;
using UserManagement.DTO;

namespace LanroLia.Common.Command
{
    /// <summary>
    /// Identifies the caller of a command: the user's id, or a new id for a caller without a user.
    /// </summary>
    public class CallerId
    {
        private readonly string _id;

        public CallerId()
        {
            _id = Guid.NewGuid().ToString();
        }

        public CallerId(IUserIdentity user)
        {
            _id = user?.Id ?? Guid.NewGuid().ToString();
            User = user;
        }

        /// <summary>
        /// The user the caller is, when it is one; the dispatch checks the user's access to each command.
        /// </summary>
        public IUserIdentity User { get; }

        public override string ToString()
        {
            return _id;
        }
    }
}
