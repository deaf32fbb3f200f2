/*
 * Passes node configuration commands to the VSA management adapter with the session context
 * captured at construction. The adapter is fetched once in the constructor and reused on every
 * call.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage
{
    public class StorageNodeNvmfService
    {
        IVSAManagmentAdapter _vsaManagement;
        SessionContext _sessionContext;

        public StorageNodeNvmfService(SessionContext sessionContext)
        {
            _vsaManagement = PlatformServices.VSAManagement();
            _sessionContext = sessionContext;
        }

        #region Public part

        /// <summary>
        /// Forwards nodeId and command unchanged and returns the adapter's CommandResult as is.
        /// </summary>
        public CommandResult NodeConfiguration(string nodeId, string command)
        {
            return _vsaManagement.NodeConfiguration(nodeId,command,_sessionContext);
        }

        #endregion
    }
}
