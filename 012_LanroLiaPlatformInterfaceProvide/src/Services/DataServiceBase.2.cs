using System.ComponentModel.DataAnnotations;
using NLog;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services
{
    /// <summary>
    /// Base logic for data services
    /// </summary>
    internal class DataServiceBase
    {
        /// <summary>
        /// Each derived service shares this logger, created for the class in which this field is
        /// declared.
        /// </summary>
        protected ILogger Logger = LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// Service providers keep the session they were created with; User is read through it on every
    /// access, so a null session fails only when User is used.
    /// </summary>
    internal abstract class ServiceProviderBase<T> : DataServiceBase<T>
    {
        #region Properties
        /// <summary>
        /// The user-related stuff like context, rbac object, rbac repository
        /// </summary>
        public UserManagement.DTO.IUserIdentity User => SessionContext.User;

        public SessionContext SessionContext { get; private set; }
        #endregion

        public ServiceProviderBase(SessionContext sessionContext)
        {
            SessionContext = sessionContext;
        }

        /// <summary>
        /// Returns the stored session rather than building a new one.
        /// </summary>
        protected SessionContext CreateSessionContext()
        {
            return SessionContext;
        }
    }

    /// <summary>
    /// Base logic for service providers.
    /// </summary>
    internal abstract class ServiceBase: DataServiceBase
    {
        #region Properties
        /// <summary>
        /// The user-related stuff like context, rbac object, rbac repository
        /// </summary>
        public UserManagement.DTO.IUserIdentity User => SessionContext.User;

        /// <summary>
        /// Set once by the constructor and never replaced afterwards.
        /// </summary>
        public SessionContext SessionContext { get; private set; }
        #endregion

        public ServiceBase(SessionContext sessionContext)
        {
            SessionContext = sessionContext;
        }
    }
}
