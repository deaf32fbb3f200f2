/*
 * Implements the system account provider contract with each method throwing
 * NotImplementedException. A caller holding this type therefore gets that exception instead of a
 * user record, a boolean or an error message. UserPasswordUpdated is declared to satisfy the
 * interface and is not raised by any code here.
 */
using LanroLia.Common.Authentication.DTO;
using System;
using System.Collections.Generic;

namespace LanroLia.Common.Authentication.AccountProviders
{
    public class WindowsAccountProvider : ISystemAccountProvider
    {
        public event EventHandler<DtoUser> UserPasswordUpdated;

        public DtoUser AuthenticateUser(string username, string password, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public DtoUser GetUserInfo(string username)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<DtoUser> GetUsersInfo()
        {
            throw new NotImplementedException();
        }

        public bool TryAddUser(string username, string password, out DtoUser userInfo)
        {
            throw new NotImplementedException();
        }

        public void UpdateUserPassword(string username, string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }
    }
}
