/*
 * Event payload for a changed user, carrying the user, the previous name and the new password.
 */
using System;
using UserManagement.DTO;

namespace AccountProvider.Models
{
	public class UserChangedArgs<TUser> : EventArgs
	{
        public TUser User { get; set; }

        public string OldName { get; set; }

        public string NewPassword { get; set; }
	}
}
