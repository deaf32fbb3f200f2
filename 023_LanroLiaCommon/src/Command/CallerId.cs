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
        }

        public override string ToString()
        {
            return _id;
        }
    }
}
