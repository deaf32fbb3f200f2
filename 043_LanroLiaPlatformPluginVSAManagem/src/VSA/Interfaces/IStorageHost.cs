using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Interfaces
{
    /// <summary>
    /// One storage host with its identity and host-level actions.
    /// </summary>
    internal interface IStorageHost
    {
        /// <summary>
        /// Identifies the host and tells whether it is local.
        /// </summary>
        IHostInfoProvider HostInfo { get; }

        /// <summary>
        ///     Changes system timezone settings
        /// </summary>
        /// <param name="dtoTimeZoneSettings"></param>
        void ChangeTimeZoneSettings(DtoTimeZoneSettings dtoTimeZoneSettings, ICommandContext context);

        /// <summary>
        ///     Initiates host power state change
        /// </summary>
        /// <param name="powerSettings">New power state</param>
        void ChangePowerState(DtoPowerStateSettings powerSettings, ICommandContext context);
    }
}
