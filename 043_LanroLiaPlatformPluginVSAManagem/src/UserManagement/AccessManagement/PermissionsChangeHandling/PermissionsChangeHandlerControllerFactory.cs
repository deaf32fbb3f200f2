/*
 * Builds one ordered list of handlers (Cyleno, SSH, superuser, console admin), with the first two
 * sharing the same SSH configurator. Every controller from Create gets that same list instance, so
 * the handler objects are shared across controllers and run in this order.
 */
using System.Collections.Generic;
using LanroLia.Platform.Plugin.VSAManagement.SSH;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling.Handlers;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling
{
    class PermissionsChangeHandlerControllerFactory
    {
        private IEnumerable<IHandler> _permissionsChangeHandlers;
        public PermissionsChangeHandlerControllerFactory(ISshConfigurator sshConfigurator)
        {
            _permissionsChangeHandlers = new List<IHandler>()
            {
                new CylenoPermissionsHandler(sshConfigurator),
                new SshPermissionsHandler(sshConfigurator),
                new SuperuserPermissionsHandler(),
                new ConsoleAdminPermissionsHandler()
            };
        }
        
        public IPermissionsChangeHandlerController Create()
        {
            return new PermissionsChangeHandlerController(_permissionsChangeHandlers);
        }
    }
}
