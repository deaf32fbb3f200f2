using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using global::UserManagement.DTO;
using AccountProvider.Models;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    /// <summary>
    /// The accounts of the plugin's users in their account systems.
    /// </summary>
    internal interface IUserAccountController
    {
        event Action<UserAddedEventArgs> UserAdded;
        event Action<UserChangedArgs<IUserIdentity>> UserChanged;
        event Action<UserRemovedEventArgs> UserRemoved;

        IUserIdentity CreateUser(UserCreationContext creationContext);
        void ValidateUserNameAndPassword(string name, string pass);
        bool RemoveUser(IUserIdentity user);
        void EditUser(UserEditContext editContext);
        void ChangeUserPassword(string username, string password);
        IEnumerable<User> GetUsers();
        User GetUser(IUserIdentity userIdentity);
    }

    /// <summary>
    /// Follows an account's rename where the name is used (SSH access).
    /// </summary>
    internal interface IUserChangeHandler
    {
        Task HandleChangeUsernameAsync(IUserIdentity user, string oldName, string newPassword);
    }

    /// <summary>
    /// The changes asked for an account: each value left empty stays as it is.
    /// </summary>
    public class UserEditContext
    {
        public UserEditContext()
        {
        }

        public UserEditContext(IUserIdentity userIdentity)
        {
            UserIdentity = userIdentity;
        }

        public IUserIdentity UserIdentity { get; set; }
        public string Username { get; set; }
        public string NewPassword { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
    }
}
