/*
 * Sends VTL requests to the appliance named by a node id. A list request with no node id gathers
 * devices from every appliance through the storage mixer, which leaves out appliances that fail.
 * Every other call resolves its node with Appliance, so an unknown node throws ArgumentException.
 * These calls are not wrapped by ExecuteCommandAsync, so appliance exceptions reach the caller.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.VTL;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Interfaces;

namespace LanroLia.Storage.Management.Storage.Services.VTL
{
    /// <summary>
    /// VTL requests, each run on the appliance its node id names (the local one when empty); the list asked of no node holds
    /// the devices of every node.
    /// </summary>
    public class VTLDevicesManagementService : BaseManagmentService, IVTLDevicesManagementService
    {
        public VTLDevicesManagementService(IApplianceProvider applianceProvider) : base(applianceProvider)
        {
        }

        /// <summary>
        /// Here an empty id means every appliance, not only the local one. A given id queries just
        /// that node and throws if it is unknown.
        /// </summary>
        public async Task<List<DtoStorageVTLDevice>> GetVTLDevicesAsync(string nodeId, ICommandContext context) => string.IsNullOrEmpty(nodeId)
            ? (await new PartnerNodeStorageDataMixerAsync<DtoStorageVTLDevice>(async a => await a.GetVTLDevices(context)).MixDataAsync(Appliances)).ToList()
            : await Appliance(nodeId).GetVTLDevices(context);

        /// <summary>
        /// The target node is read from the request parameters.
        /// </summary>
        public Task CreateVTLDeviceAsync(DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context) =>
            Appliance(createVTLDeviceParams.NodeId).CreateVTLDeviceAsync(createVTLDeviceParams, context);

        /// <summary>
        /// The tape's VTL id and its node id arrive as separate arguments; only the VTL id is
        /// passed on to the appliance.
        /// </summary>
        public Task AddVtlTapeAsync(string vtlId, string nodeId, DtoAddVTLTapeParams addVTLTapeParams, ICommandContext context) =>
            Appliance(nodeId).AddVtlTapeAsync(vtlId, addVTLTapeParams, context);

        public Task DeleteVTLDeviceAsync(DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context) =>
            Appliance(deleteVTLDeviceParams.NodeId).DeleteVTLDeviceAsync(deleteVTLDeviceParams, context);

        public Task WriteProtectOfTapesAsync(DtoStorageWriteProtectTapeParams writeProtectTapeParams, ICommandContext context) =>
            Appliance(writeProtectTapeParams.NodeId).WriteProtectOfTapesAsync(writeProtectTapeParams, context);

        public Task MoveVTLTapesAsync(DtoStorageMoveVTLTapeParams moveVTLTapeParams, ICommandContext context) =>
            Appliance(moveVTLTapeParams.NodeId).MoveVTLTapesAsync(moveVTLTapeParams, context);

        public Task DeleteVtlTapesAsync(DtoStorageDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context) =>
            Appliance(deleteVtlTapesParams.NodeId).DeleteVtlTapesAsync(deleteVtlTapesParams, context);
    }
}
