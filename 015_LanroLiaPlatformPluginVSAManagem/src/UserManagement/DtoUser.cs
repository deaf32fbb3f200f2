/*
 * Adds a full name, an email and an optional creation time to the base user identity.
 */
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    public class DtoUser : DtoUserIdentity
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public DateTime? CreationTime { get; set; }
    }
}
