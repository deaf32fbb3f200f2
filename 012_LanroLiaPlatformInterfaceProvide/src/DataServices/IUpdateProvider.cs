/*
 * Declares a single call that returns an update token.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface IUpdateProvider
    {
        UpdateToken GetUpdateToken();
    }
}
