/*
 * Combines the ASP.NET Core Identity user, password and queryable store contracts for DtoUser with
 * synchronous register and update calls that take a plain password.
 */
using Microsoft.AspNetCore.Identity;

using LanroLia.Common.Authentication.DTO;

using System;

namespace LanroLia.Common.Authentication.Identity
{
    public interface IPlatformUserStore : 
        IUserStore<DtoUser>,
        IDisposable,
        IUserPasswordStore<DtoUser>,
        IQueryableUserStore<DtoUser>
    {
        DtoUser RegisterUser(string userName, string password, string id = null);
        DtoUser UpdateUser(string id, string newUserName, string newPassword);
    }
}
