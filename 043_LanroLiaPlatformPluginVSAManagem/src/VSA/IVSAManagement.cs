/*
 * Declares host metadata access and the appliance management operations. These cover attaching
 * appliances to the storage host, time zone and power changes, and performance statistics. They
 * also cover widgets, storage node and network queries, and version notifications.
 * IHostInfoProvider reports whether a host is local, along with its id and name.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.DTO.Events;
using LanroLia.Library.Utils;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Version;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DtoStorageNode = LanroLia.Storage.Management.DTO.DtoStorageNode;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA
{
    internal interface IHostInfoProvider
    {
        bool IsLocal { get; }
        string GetHostId();
        string GetHostName();
    }

    internal interface IVSAManagement
    {
        void AddApplianceToStorageHost(IStorageAppliance appliance);
        void RemoveApplianceFromStorageHost(IStorageAppliance appliance);



        void ChangeTimeZoneSettings(DtoTimeZoneSettings dtoTimeZoneSettings, ICommandContext context);

        /// <summary>
        /// Power state changes take an explicit host id, while time zone changes carry none.
        /// </summary>
        void ChangePowerState(string hostId, DtoPowerStateSettings powerSettings, ICommandContext context);

        DtoNodePerformance GetResourceStatistic(string nodeId, string resourceGroup, DtoPerformanceDataQuery query);

        IEnumerable<LanroLia.Platform.Plugin.VSA.DTO.Widgets.DtoWidget> GetWidgets(DtoWidgetQuery query);


        /// <summary>
        /// The three include flags let callers ask for network adapter, SSH and hardware details
        /// only when they need them.
        /// </summary>
        Task<DtoStorageNode[]> GetStorageNodes(string nodeId, bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo,
    ICommandContext context);
        /// <summary>
        /// Receives version data with command metadata rather than a full command context, and
        /// returns nothing.
        /// </summary>
        void NotificationVersion(DtoVersionData data, ICommandMetadata metadata);

        Task<IEnumerable<DtoNodeNetwork>> GetStorageNetwork(string hostId);
    }
}
