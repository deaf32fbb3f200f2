/*
 * Fills the summary widget from the local appliance: its host name, storage stack and product
 * versions, and licence name, with the operating system description taken from the runtime.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSA.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Widgets.Widgets
{
    /// <summary>
    ///     This appliance: host name, system, storage stack and product versions, licence and uptime.
    /// </summary>
    public sealed class SummaryWidget : Widget
    {
        public SummaryWidget(WidgetContainer container, IInfrastructureService infrastructureService)
            : base(container, infrastructureService)
        {
        }

        public override string Name => WidgetConstants.SummaryWidgetName;

        protected override async Task<DtoWidgetData> GetDtoWidgetDataAsync()
        {
            var appliance = InfrastructureService.LocalStorageAppliance;
            // A missing licence leaves LicenseDescription null rather than failing the widget.
            var license = await appliance.GetLicenseAsync(null);
            // Uptime is the host's milliseconds since system start from Environment.TickCount64,
            // so it measures the machine, not this process.
            return new DtoSummaryWidgetData
            {
                ApplianceHostname = appliance.HostName,
                OperatingSystem = RuntimeInformation.OSDescription,
                SdsStack = appliance.ApplianceVersion,
                LicenseDescription = license?.LicenseName,
                Uptime = TimeSpan.FromMilliseconds(Environment.TickCount64),
                ProductVersion = appliance.Version
            };
        }
    }
}
