// Stand-ins of the "InterfaceProviderStub" platform mode (no plugin behind the service): the environment
// info from this machine alone and the zero-day wizard state kept in memory.
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Environment;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.StubDataServices
{
    /// <summary>
    /// Reports a fixed name and title together with the node id from the local GUID provider; no
    /// plugin is asked.
    /// </summary>
    internal class StubEnvironmentInfoService : IEnvironmentInfoService
    {
        /// <summary>
        /// The factory creates the provider once per instance, so every call reads the id through
        /// the same provider.
        /// </summary>
        private readonly ILocalNodeGuidProvider _nodeGuidProvider = new NodeGuidProviderFactory().Create();

        public EnvironmentInfo GetEnvironmentInfo(bool isHttps) => new EnvironmentInfo
        {
            NodeId = GetNodeId(),
            Name = "Management Console",
            Title = "Management Console",
            Description = String.Empty
        };

        public string GetNodeId() => _nodeGuidProvider.GetUid();
    }

    internal class StubZeroDayWizardService : IZeroDayWizardService
    {
        /// <summary>
        /// Starts with the wizard set to run. The state lives only in this object, so it is lost
        /// when the process restarts.
        /// </summary>
        private readonly DtoZeroDayWizardSettings _settings = new DtoZeroDayWizardSettings { RunZeroDayWizard = true };

        public void SetZeroDayWizardStatus(bool run) => _settings.RunZeroDayWizard = run;

        /// <summary>
        /// Returns the held instance itself, so a caller that changes it also changes what later
        /// calls see.
        /// </summary>
        public DtoZeroDayWizardSettings GetZeroDayWizardSettings() => _settings;
    }
}
