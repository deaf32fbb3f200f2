using System.Threading.Tasks;
using LanroLia.Common.Command;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// The command context of the service user that node-to-node calls run as.
    /// </summary>
    internal interface IPartnerServiceContextProvider
    {
        Task<ICommandContext> GetCommandContextAsync();
    }
}
