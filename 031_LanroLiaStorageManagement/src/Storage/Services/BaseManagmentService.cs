using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using NLog;

namespace LanroLia.Storage.Management.Storage.Services
{
    /// <summary>
    /// Base of the management services: finds the appliance a request names and runs the request on it, reporting
    /// an unknown node or a failure as a failed result.
    /// </summary>
    public abstract class BaseManagmentService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IApplianceProvider _applianceProvider;

        protected BaseManagmentService(IApplianceProvider applianceProvider)
        {
            _applianceProvider = applianceProvider;
        }

        protected IStorageAppliance LocalAppliance => _applianceProvider.LocalStorageAppliance;

        protected IEnumerable<IStorageAppliance> Appliances => _applianceProvider.StorageAppliances.Values;

        /// <summary>
        /// An empty id names the local appliance; an unknown one gives null.
        /// </summary>
        protected IStorageAppliance GetApplianceById(string nodeId)
        {
            if (string.IsNullOrEmpty(nodeId))
                return LocalAppliance;
            return _applianceProvider.StorageAppliances.TryGetValue(nodeId, out IStorageAppliance appliance) ? appliance : null;
        }

        /// <summary>
        /// The appliance of the node id; an unknown one is an invalid argument.
        /// </summary>
        protected IStorageAppliance Appliance(string nodeId) => GetApplianceById(nodeId) ?? throw new ArgumentException(string.Format(Error.ERR_MSG_NODE_NOT_FOUND, nodeId));

        protected async Task<DtoOperationResult> ExecuteCommandAsync(string nodeId, Func<Task<DtoOperationResult>> command, ICommandContext context)
        {
            if (GetApplianceById(nodeId) == null)
                return new DtoOperationResult(false, string.Format(Error.ERR_MSG_NODE_NOT_FOUND, nodeId));
            try
            {
                return await command();
            }
            catch (Exception ex)
            {
                _logger.Error($"Command on node '{nodeId}' failed: {ex.Message}");
                return new DtoOperationResult(false, ex.Message);
            }
        }
    }

    /// <summary>
    /// Gathers one kind of data from every appliance; an appliance that fails is left out and logged by its id.
    /// </summary>
    internal class PartnerNodeStorageDataMixerAsync<T> : PartnerNodeDataMixerAsync<T, IStorageAppliance>
    {
        public PartnerNodeStorageDataMixerAsync(Func<IStorageAppliance, Task<IEnumerable<T>>> getData) : base(getData)
        {
        }

        protected override string NodeName(IStorageAppliance appliance) => appliance.Id;
    }
}
