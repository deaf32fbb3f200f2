using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSAManagement.DTO.DistributedLock;
using LanroLia.Platform.Plugin.VSAManagement.DTO.EventBus;

namespace LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces
{
    /// <summary>
    /// What the appliance service itself offers the other nodes: locks held on this node and events
    /// pushed to it.
    /// </summary>
    internal interface ServiceApplianceController
    {
        DtoLockIdentity AcquireLock(DtoLockDescriptor lockDescriptor);

        void ReleaseLock(string lockUid);

        Task PutExternalEventAsync(DtoEventMessage eventMessage);
    }
}
