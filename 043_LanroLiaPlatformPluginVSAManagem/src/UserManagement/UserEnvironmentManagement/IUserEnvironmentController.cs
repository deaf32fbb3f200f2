/*
 * Contract for changing a user's SSH configuration asynchronously from DtoSetUserSshParams within
 * a command context.
 */
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserEnvironmentManagement
{
    /// <summary>
    /// Represents manager for specified user's enviroment
    /// </summary>
    internal interface IUserEnvironmentController  
{
        Task ChangeUserSshConfigAsync(DtoSetUserSshParams userSshParams, ICommandContext commandContext);
    }
}
