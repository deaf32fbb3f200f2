/*
 * Contract for operating-system account backends: look up one user or all users, authenticate with
 * an error message returned through an out parameter, create users, change passwords, and report
 * password changes through UserPasswordUpdated.
 */
using System;
using System.Collections.Generic;

using LanroLia.Common.Authentication.DTO;

namespace LanroLia.Common.Authentication.AccountProviders
{
    public interface ISystemAccountProvider
    {
        event EventHandler<DtoUser> UserPasswordUpdated;
        DtoUser GetUserInfo(string username);
        IEnumerable<DtoUser> GetUsersInfo();
        DtoUser AuthenticateUser(string username, string password, out string errorMessage);
        bool TryAddUser(string username, string password, out DtoUser userInfo);
        void UpdateUserPassword(string username, string oldPassword, string newPassword);
    }
}
